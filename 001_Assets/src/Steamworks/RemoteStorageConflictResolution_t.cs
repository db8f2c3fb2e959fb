/*
 * Callback data with id 1306 and sequential 4-byte packing, so the layout matches native memory;
 * it carries an app id and a result.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	[CallbackIdentity(1306)]
	public struct RemoteStorageConflictResolution_t
	{
		public const int k_iCallback = 1306;
		public AppId_t m_nAppID;
		public EResult m_eResult;
	}
}
