/*
 * A controller state snapshot with 1-byte packing, so there is no padding between fields: a packet
 * number, a button field and signed X/Y values for each pad.
 */
using System.Runtime.InteropServices;

namespace Steamworks
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SteamControllerState_t
	{
		public uint unPacketNum;
		public ulong ulButtons;
		public short sLeftPadX;
		public short sLeftPadY;
		public short sRightPadX;
		public short sRightPadY;
	}
}
