using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils
{
	/// <summary>
	/// Static utility functions for collections.
	/// They follow a style inspired by Haskell, where lists are not a subtype of other collections.
	/// Methods are thin wrappers around System.LINQ.Enumerable methods, but are more understandable.
	/// Since they are generic, they should also work with HashSet, etc.
	/// </summary>
	public static class Lists
	{
		/// <summary>
		/// Set equality: duplicates and order are ignored, so [1,1,2] equals [2,1]. Two nulls are
		/// equal; one null against a non-null list is not.
		/// </summary>
		public static bool Equal<T>(IEnumerable<T>? Left, IEnumerable<T>? Right)
		{
			return (Left == null && Right == null) ||
				(Left != null && Right != null) &&
				!Left.Except<T>(Right).Any<T>() && !Right.Except<T>(Left).Any<T>();
		}

		/// <summary>
		/// Checks whether every element of Contained is also in Container.
		/// </summary>
		public static bool Subset<T>(IEnumerable<T> Contained, IEnumerable<T> Container)
			=> !Contained.Except(Container).Any<T>();

		/// <summary>
		/// Elements of a that are not in b, with duplicates removed, so [1,1,3] minus [3] gives
		/// [1].
		/// </summary>
		public static IEnumerable<T> Difference<T>(IEnumerable<T> a, IEnumerable<T> b)
			=> a.Except(b);

		public static bool In<T>(T element, IEnumerable<T> list)
			=> list.Contains(element);
	}
}
