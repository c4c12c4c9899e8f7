// Stand-in for Unity UI Extensions' HorizontalScrollSnap (namespace UnityEngine.UI.Extensions):
// a paged scroll over the children of its ScrollRect's content (_screensContainer), one page a
// child. There is no drawing or dragging here; the current page starts at StartingScreen and
// moves with NextScreen/PreviousScreen within the pages.
namespace UnityEngine.UI.Extensions
{
	[RequireComponent(typeof(ScrollRect))]
	public class HorizontalScrollSnap : MonoBehaviour
	{
		/// <summary>
		/// The object whose children are the pages: the ScrollRect's content.
		/// </summary>
		public Transform _screensContainer
		{
			get { return GetComponent<ScrollRect>().content; }
		}

		/// <summary>
		/// The page shown when the scroll starts.
		/// </summary>
		public int StartingScreen;

		/// <summary>
		/// The page shown now; the game sets it directly to jump without moving.
		/// </summary>
		public int _currentPage;

		public int CurrentPage
		{
			get { return _currentPage; }
		}

		private void Start()
		{
			_currentPage = StartingScreen;
		}

		public void NextScreen()
		{
			if (_currentPage < _screensContainer.childCount - 1)
			{
				_currentPage++;
			}
		}

		public void PreviousScreen()
		{
			if (_currentPage > 0)
			{
				_currentPage--;
			}
		}

		/// <summary>
		/// Lays the pages out around the current page; with nothing drawn there is nothing to move.
		/// </summary>
		public void UpdateLayout()
		{
		}
	}
}
