/*
 * Holds one diff edit: an operation, a starting offset and a length.
 */
namespace Syroza.Selbevio.Util {

	public class DiffEdit {
		public DiffOp op;
		public int off;
		public int len;

		public DiffEdit () {

		}

		public DiffEdit (DiffOp op, int off, int len) {
			this.op = op;
			this.off = off;
			this.len = len;
		}
	}
}
