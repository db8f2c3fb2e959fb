/*
 * Two conflict choices, keep client or keep server, numbered from 1.
 */
namespace Steamworks
{
	public enum EResolveConflict
	{
		k_EResolveConflictKeepClient = 1,
		k_EResolveConflictKeepServer = 2
	}
}
