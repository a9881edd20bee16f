// The Messenger rules every script rests on: by object and children, to all listeners, signatures.
using System;
using UnityEngine;
using Xunit;

public class MessengerTests : World
{
	[Fact]
	public void Broadcast_ReachesTheObjectAndAllItsChildren_AnswersByRef_TrueOnlyForTheObjectItself()
	{
		GameObject root = new GameObject("Root"), child = new GameObject("Child"), grandchild = new GameObject("Grandchild");
		child.transform.parent = root.transform;
		grandchild.transform.parent = child.transform;
		int heard = 0;
		// Each call adds the value it was given and then raises it by one, so the next listener in
		// the chain sees the earlier one's change.
		Callback<int> add = (ref int v) => { heard += v; ++v; };
		Messenger<int>.AddListener(child, "Ping", add);
		Messenger<int>.AddListener(grandchild, "Ping", add);
		int arg = 1;
		// Root has no listener of its own, so false comes back though both descendants answer: the
		// child hears 1 and passes 2, and the grandchild hears 2.
		Assert.False(Messenger<int>.Broadcast(root, "Ping", ref arg));
		Assert.Equal(1 + 2, heard);		// each saw the value the one before changed
		Assert.Equal(3, arg);
		// Only the child answers now: it hears 3, so heard reaches 6 and arg becomes 4.
		Assert.True(Messenger<int>.Broadcast(child, "Ping", ref arg, true));		// children left out
		Assert.Equal(6, heard);
		int a = 0, b = 0;
		Messenger<int, int>.AddListener(grandchild, "Pair", (ref int x, ref int y) => { x = 7; y = 8; });
		Messenger<int, int>.Broadcast(root, "Pair", ref a, ref b);
		Assert.Equal(15, a + b);
		// All listeners of the name answer whatever their place in the hierarchy: 4 and then 5 are
		// added, so heard reaches 15.
		Assert.True(Messenger<int>.BroadcastToAllListeners("Ping", ref arg));
		Assert.Equal(6 + 4 + 5, heard);
		Assert.False(Messenger.BroadcastToAllListeners("Nobody"));
		Messenger<int>.RemoveListener(child, "Ping", add);
		Messenger<int>.RemoveListener(grandchild, "Ping", add);
		// Once an event name loses its last listener, its registry entry goes too.
		Assert.Single(MessengerInternal.s_EventRegistry);		// only Pair is left
	}

	[Fact]
	public void SignatureMismatch_Throws_UnknownRemovalIsHarmless_DestroyedListenersAreSkipped()
	{
		GameObject a = new GameObject("A"), b = new GameObject("B");
		Messenger<int>.AddListener(a, "Ping", (ref int v) => { });
		Messenger<float>.AddListener(b, "Ping", (ref float v) => { });
		// A already has an int Ping, so adding a float one to it throws, while B's float Ping was
		// accepted.
		Assert.Throws<Exception>(() => Messenger<float>.AddListener(a, "Ping", (ref float v) => { }));
		float f = 0f;
		Assert.Throws<Exception>(() => Messenger<float>.Broadcast(a, "Ping", ref f));
		Assert.Throws<InvalidCastException>(() => Messenger<float>.BroadcastToAllListeners("Ping", ref f));
		Messenger.RemoveListener(a, "Unknown", () => { });
		int calls = 0;
		GameObject gone = new GameObject("Gone");
		Messenger.AddListener(gone, "Tick", () => ++calls);
		UnityEngine.Object.DestroyImmediate(gone);
		// The destroyed object's listener is skipped, so nothing answers and false comes back.
		Assert.False(Messenger.BroadcastToAllListeners("Tick"));
		Assert.Equal(0, calls);
	}
}
