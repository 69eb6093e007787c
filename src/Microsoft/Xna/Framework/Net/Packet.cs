 
/*
 * Extension methods that write the game's PacketType and PowerUp enums into network packets as
 * single bytes and read them back.
 */
namespace Microsoft.Xna.Framework.Net
{
    public static class Packet
    {
        public static void Write(this PacketWriter writer, Fishbowl.PacketType type)
        {
            writer.Write((byte)type);
        }
        public static void Write(this PacketWriter writer, Fishbowl.PowerUp powerup)
        {
            writer.Write((byte)powerup);
        }
 
        /// <summary>
        /// The cast accepts any byte, so sender and receiver need the same enum values and must
        /// read in the same order they wrote.
        /// </summary>
        public static Fishbowl.PacketType ReadPacketType(this PacketReader reader)
        {
            return (Fishbowl.PacketType)reader.ReadByte();
        }

        public static Fishbowl.PowerUp ReadPowerUp(this PacketReader reader)
        {
            return (Fishbowl.PowerUp)reader.ReadByte();
        }
    }
}
