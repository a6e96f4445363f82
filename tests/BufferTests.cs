/*
 * Checks CircularBuffer and WeakCircularBuffer through their public calls. Each test fills a
 * buffer past capacity, removes items, and reads all items with get(0) through get(Count - 1),
 * index 0 being the oldest. The third test relies on a garbage collection reclaiming objects that
 * nothing else holds.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace Util.Tests {
	public class BufferTests {
		static string[] Items(CircularBuffer<string> buffer) {
			return Enumerable.Range(0, buffer.Count).Select(buffer.get).ToArray();
		}

		static object[] Items<T>(WeakCircularBuffer<T> buffer) {
			return Enumerable.Range(0, buffer.Count).Select(i => (object)buffer.get(i)).ToArray();
		}

		/// <summary>
		/// NoInlining keeps the new object out of the test method's frame, so no local there keeps
		/// it alive through GC.Collect.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static void AddUnreferenced(WeakCircularBuffer<object> buffer) {
			buffer.add(new object());
		}

		[Fact]
		public void CircularBufferKeepsOldestFirstThroughOverwriteAndRemove() {
			var buffer = new CircularBuffer<string>(3);
			foreach (string item in new[] { "a", "b", "c", "d" }) {
				buffer.add(item);
			}
			Assert.Equal(new[] { "b", "c", "d" }, Items(buffer));
			Assert.Equal("b", buffer.removedElementAfterNextAdd());

			Assert.True(buffer.remove("d"));
			Assert.Equal(new[] { "b", "c" }, Items(buffer));
			// After "d" is removed, two of three slots are used: "e" fills the free slot and "f"
			// drops the oldest item, "b".
			buffer.add("e");
			buffer.add("f");
			Assert.Equal(new[] { "c", "e", "f" }, Items(buffer));

			Assert.True(buffer.remove("e"));
			buffer.add("g");
			Assert.Equal(new[] { "c", "f", "g" }, Items(buffer));
			Assert.False(buffer.contains("e"));
		}

		[Fact]
		public void WeakCircularBufferKeepsOldestFirstThroughOverwriteAndRemove() {
			var buffer = new WeakCircularBuffer<string>(3);
			buffer.add("a");
			Assert.Equal(new object[] { "a" }, Items(buffer));
			foreach (string item in new[] { "b", "c", "d" }) {
				buffer.add(item);
			}
			Assert.Equal(new object[] { "b", "c", "d" }, Items(buffer));

			Assert.True(buffer.remove("c"));
			Assert.Equal(new object[] { "b", "d" }, Items(buffer));
			buffer.add("e");
			buffer.add("f");
			Assert.Equal(new object[] { "d", "e", "f" }, Items(buffer));
			Assert.Equal("d", buffer.removedElementAfterNextAdd());
		}

		[Fact]
		public void WeakCircularBufferDropsCollectedItemsInOrder() {
			var buffer = new WeakCircularBuffer<object>(4);
			buffer.add("a");
			// Five adds into four slots drop "a". The two unreferenced objects are then collected,
			// so removeDeadItems removes 2 and leaves "b" and "c".
			AddUnreferenced(buffer);
			buffer.add("b");
			AddUnreferenced(buffer);
			buffer.add("c");
			GC.Collect();
			GC.WaitForPendingFinalizers();
			Assert.True(buffer.containsDeadItems);

			Assert.Equal(2, buffer.removeDeadItems());
			Assert.False(buffer.containsDeadItems);
			Assert.Equal(new object[] { "b", "c" }, Items(buffer));
			buffer.add("d");
			Assert.Equal(new object[] { "b", "c", "d" }, Items(buffer));
		}
	}
}
