/*
 * Topological sort by depth-first search. Each node's dependencies are added to the result before
 * the node itself, and a node reached again while it is still being visited means there is a
 * cycle.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.Local.Bson {
	/// <summary>
	/// Orders items so that each one comes after everything it depends on.
	/// </summary>
	public static class DependencySorter {
		public static IEnumerable<T> Sort<T> (IEnumerable<DependencyNode<T>> nodes)
		{
			var sorted = new List<T> ();
			var done = new HashSet<DependencyNode<T>> ();
			var visiting = new HashSet<DependencyNode<T>> ();
			foreach (var node in nodes) {
				Visit (node, sorted, done, visiting);
			}
			return sorted;
		}

		static void Visit<T> (DependencyNode<T> node, List<T> sorted, HashSet<DependencyNode<T>> done, HashSet<DependencyNode<T>> visiting)
		{
			if (done.Contains (node)) {
				return;
			}
			// A node already in visiting lies on the current path, so reaching it again is a
			// cycle. For example, A depending on B and B on A throws at A.
			if (!visiting.Add (node)) {
				throw new InvalidOperationException ("dependency cycle at " + node.Item);
			}
			foreach (var dependency in node.Dependencies) {
				Visit (dependency, sorted, done, visiting);
			}
			visiting.Remove (node);
			done.Add (node);
			sorted.Add (node.Item);
		}
	}
}
