/// <summary>
/// class를 정의해서 클래스 단위로 정렬하는 방식
/// </summary>

using System.Collections.Generic;

namespace FENTADOR
{
	/// <summary>
	/// 날짜 내림차순
	/// </summary>
	public class DateDescOrderingClass : IComparer<ImageData>
	{
		/// <summary>
		/// Swapping the operands of the date comparison puts the newest first; only when the dates
		/// are equal does the name decide, compared ascending, so items from the same date come out
		/// A to Z.
		/// </summary>
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = y.Date.CompareTo(x.Date);
			return compareResult == 0 ? x.Name.CompareTo(y.Name) : compareResult;
		}
	}

	/// <summary>
	/// 날짜 오름차순
	/// </summary>
	public class DateAscOrderingClass : IComparer<ImageData>
	{
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = x.Date.CompareTo(y.Date);
			return compareResult == 0 ? x.Name.CompareTo(y.Name) : compareResult;
		}
	}

	/// <summary>
	/// 이름 내림차순
	/// </summary>
	public class NameDescOrderingClass : IComparer<ImageData>
	{
		/// <summary>
		/// Names sort Z to A, and equal names fall back to the older date first.
		/// </summary>
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = y.Name.CompareTo(x.Name);
			return compareResult == 0 ? x.Date.CompareTo(y.Date) : compareResult;
		}
	}

	/// <summary>
	/// 이름 오름차순
	/// </summary>
	public class NameAscOrderingClass : IComparer<ImageData>
	{
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = x.Name.CompareTo(y.Name);
			return compareResult == 0 ? x.Date.CompareTo(y.Date) : compareResult;
		}
	}

	/// <summary>
	/// 해상도 내림차순
	/// </summary>
	public class ResolutionDescOrderingClass : IComparer<ImageData>
	{
		/// <summary>
		/// Highest resolution comes first; a tie goes to the earlier date, and a tie on both goes
		/// to the name ascending.
		/// </summary>
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = y.Resolution.CompareTo(x.Resolution);
			return compareResult == 0 ? (x.Date.CompareTo(y.Date) == 0 ? x.Name.CompareTo(y.Name) : x.Date.CompareTo(y.Date)) : compareResult;
		}
	}

	/// <summary>
	/// 해상도 오름차순
	/// </summary>
	public class ResolutionAscOrderingClass : IComparer<ImageData>
	{
		/// <summary>
		/// Same tie-breaking chain as the descending comparer, with only the resolution order
		/// reversed.
		/// </summary>
		public int Compare(ImageData x, ImageData y)
		{
			int compareResult = x.Resolution.CompareTo(y.Resolution);
			return compareResult == 0 ? (x.Date.CompareTo(y.Date) == 0 ? x.Name.CompareTo(y.Name) : x.Date.CompareTo(y.Date)) : compareResult;
		}
	}
}
