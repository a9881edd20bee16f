/// <summary>
/// Nut types as indices of the per-type nut counts: a nut of type n is counted at n - 1, so index
/// 0 is the plain nut and Gold (type 2) is 1.
/// </summary>
public enum EUITypes
{
	Gold = 1,
	Fire,
	Bad,
	Ice
}
