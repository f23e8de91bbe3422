using System.Collections.Generic;

namespace Syroza.Selbevio.Util {

	/// <summary>
	/// Shortest edit script between two lists (Myers' O(ND) diff). Each edit covers one element:
	/// Match and Delete carry the offset in the old list, Insert the offset in the new list.
	/// </summary>
	public class MeyersDiff<T> {

		public IList<DiffEdit> Diff (IList<T> a, IList<T> b, IEqualityComparer<T> cmp) {
			int n = a.Count, m = b.Count, max = n + m;
			var v = new int[2 * max + 2];
			var trace = new List<int[]> ();

			for (int d = 0; d <= max; d++) {
				trace.Add ((int[])v.Clone ());
				for (int k = -d; k <= d; k += 2) {
					int x = (k == -d || (k != d && v[max + k - 1] < v[max + k + 1])) ? v[max + k + 1] : v[max + k - 1] + 1;
					int y = x - k;
					while (x < n && y < m && cmp.Equals (a[x], b[y])) {
						x++;
						y++;
					}
					v[max + k] = x;
					if (x >= n && y >= m) {
						return Backtrack (trace, max, n, m);
					}
				}
			}
			return new List<DiffEdit> ();
		}

		static IList<DiffEdit> Backtrack (List<int[]> trace, int max, int x, int y) {
			var edits = new List<DiffEdit> ();
			for (int d = trace.Count - 1; d >= 0; d--) {
				var v = trace[d];
				int k = x - y;
				int prev_k = (k == -d || (k != d && v[max + k - 1] < v[max + k + 1])) ? k + 1 : k - 1;
				int prev_x = v[max + prev_k];
				int prev_y = prev_x - prev_k;
				while (x > prev_x && y > prev_y) {
					edits.Add (new DiffEdit (DiffOp.Match, --x, 1));
					y--;
				}
				if (d > 0) {
					edits.Add (x == prev_x ? new DiffEdit (DiffOp.Insert, prev_y, 1) : new DiffEdit (DiffOp.Delete, prev_x, 1));
				}
				x = prev_x;
				y = prev_y;
			}
			edits.Reverse ();
			return edits;
		}
	}
}
