 
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// These are extension methods in the XNA Net namespace, so any file importing that namespace
    /// can write and read these enums as one byte.
    /// </summary>
    public static class Packet
    {
        public static void Write(this PacketWriter writer, Fishbowl.PacketType type)
        {
            // The byte cast keeps only the low 8 bits, so both enums must stay within 0–255 to
            // survive a round trip.
            byte btype = (byte)(type);
            writer.Write(btype);
        }
        public static void Write(this PacketWriter writer, Fishbowl.PowerUp powerup)
        {
            byte bpowerup = (byte)(powerup);
            writer.Write(bpowerup);
        }
 
        public static Fishbowl.PacketType ReadPacketType(this PacketReader reader)
        {
            // The cast does not check the value. A byte that matches no member yields an unnamed
            // enum value.
            Fishbowl.PacketType type = (Fishbowl.PacketType)(reader.ReadByte());
            return type;
        }

        public static Fishbowl.PowerUp ReadPowerUp(this PacketReader reader)
        {
            Fishbowl.PowerUp powerup = (Fishbowl.PowerUp)(reader.ReadByte());
            return powerup;
        }
    }
}
