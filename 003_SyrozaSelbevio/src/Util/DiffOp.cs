/*
 * Kinds of diff step; None is zero, the default.
 */
namespace Syroza.Selbevio.Util
{
public enum DiffOp
{
	None,
	Match,
	Delete,
	Insert
}
}
