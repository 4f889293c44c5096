/*
 * Internal enum for whether a library file was created or deleted.
 */
namespace Quadelix.Library
{
	internal enum FileWas : int
	{
		Created = 0,
		Deleted = 0
	}
}
