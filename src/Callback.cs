/// <summary>
/// Handler types for the Messenger. Every argument is passed by ref, so a handler can answer a
/// query by writing into it.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(ref T arg1);
public delegate void Callback<T, U>(ref T arg1, ref U arg2);
public delegate void Callback<T, U, V>(ref T arg1, ref U arg2, ref V arg3);
public delegate void Callback<T, U, V, X>(ref T arg1, ref U arg2, ref V arg3, ref X arg4);
public delegate void Callback<T, U, V, X, Y>(ref T arg1, ref U arg2, ref V arg3, ref X arg4, ref Y arg5);
