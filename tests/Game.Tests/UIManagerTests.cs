/*
 * Checks UIManager's screen stack: popping an empty stack leaves Current and Peek at NullError,
 * popping never removes the bottom screen, and Clear empties it.
 */
using Xunit;

namespace Game.Tests
{
	public class UIManagerTests
	{
		[Fact]
		public void PopKeepsTheBottomScreenAndAnEmptyStackReportsNullError()
		{
			UIManager.Clear();
			UIManager.Pop();
			Assert.Equal(UIState.NullError, UIManager.Current);
			Assert.Equal(UIState.NullError, UIManager.Peek());
			Assert.Equal(0, UIManager.Count);

			UIManager.Push(UIState.Home);
			UIManager.Push(UIState.Monster);
			UIManager.Push(UIState.Sale);
			UIManager.Pop();
			Assert.Equal(UIState.Monster, UIManager.Current);
			Assert.Equal(UIState.Monster, UIManager.Peek());
			UIManager.Pop();
			// Two more pops from Monster stop at Home, since the bottom screen is kept.
			UIManager.Pop();
			Assert.Equal(UIState.Home, UIManager.Current);
			Assert.Equal(1, UIManager.Count);

			UIManager.Clear();
			Assert.Equal(UIState.NullError, UIManager.Current);
			Assert.Equal(0, UIManager.Count);
		}
	}
}
