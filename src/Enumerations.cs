using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Fishbowl
{
    /// <summary>
    /// Tuning weights for flocking and avoidance; distances and influences are used as given, with
    /// no range checked here.
    /// </summary>
    public struct AIParameters
    {
        public float detectionDist;
        public float separationDist;
        public float moveInOldDirInfluence;
        public float moveInFlockDirInfluence;
        public float moveInRandomDirInfluence;
        public float maxTurnRadians;
        public float perMemberWeight;
        public float perDangerWeight;
    }

    public enum AnimalType { Generic, Shrimp, Fish, Mine }

    public enum GameMode { Timed, Survivor, Points }

    public enum GameType { Single, Team }

    interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }

    public delegate void OnIntersectMineEventHandler(object sender, Microsoft.Xna.Framework.Net.NetworkGamer gamer, Fish fish, Mine mine);
    public delegate void OnIntersectPearlEventHandler(object sender, Microsoft.Xna.Framework.Net.NetworkGamer gamer);
    public delegate void OnSpawnEventHandler(object sender, Mine mine);
    public delegate void OnUpdateEventHandler(object sender, PowerUp powerUp);
    
    //The Server sends packets with the authoritative values and the client responds back saying its updated correctly
    //Client has credibility with its own information, the server has authority with respect to gameplay objects
    public enum PacketType : byte
    {
        Fish,
        Shrimp,
        Points,
        Over,          //Server to Clients on GameOver
        Mine,           //Server to Client on Add Mine
        Hit,           //Server to Client on Hit
        Pearl,         //Start Countdown to spawn a new mine
        PowerUp,
        Detonate,       //Toggle to detonate when true
        Drain,         //Client sends to server on Use Key
        FishType,   //Client to Server on change type
        Team,       //Client to Server on game type query
        GameType    //Server to Client on game type response
    }

    /// <summary>
    /// Also byte-sized for packing into network messages. None must stay first so the default value
    /// means no power-up.
    /// </summary>
    public enum PowerUp : byte { None, Speed, Points, Sheild, Drain }

    public enum ScreenState { TransitionOn, Active, TransitionOff, Hidden }

    public enum SongName { None, FunkIt, CasaSerena, HelicopterChase, KitchenConjurements, RoadTripUpperPlenum}

    /// <summary>
    /// None is first so an unassigned team defaults to no team.
    /// </summary>
    public enum Team { None, Red, Blue }
}
