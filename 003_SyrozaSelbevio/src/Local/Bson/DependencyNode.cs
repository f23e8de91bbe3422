using System.Collections.Generic;

namespace Syroza.Selbevio.Local.Bson {
	/// <summary>
	/// An item and the nodes it depends on, for DependencySorter.
	/// </summary>
	public class DependencyNode<T> {
		public DependencyNode (T item)
		{
			Item = item;
			Dependencies = new LinkedList<DependencyNode<T>> ();
		}

		public T Item {
			get; private set;
		}

		public LinkedList<DependencyNode<T>> Dependencies {
			get; private set;
		}
	}
}
