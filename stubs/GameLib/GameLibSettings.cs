// Stand-in for the platform SDK's device/account identity: the settings the SDK stand-in (and the server stand-in) read.
using System;

namespace JalsatoGameLib
{
    public static class GameLibSettings
    {
        public const string PlayerIdVariable = "GAMELIB_PLAYER_ID";
        public const string DeviceIdVariable = "GAMELIB_DEVICE_ID";
        public const string ServerVariable = "GAMELIB_SERVER";
        public const string DefaultPlayerId = "100000001";
        /// <summary>32 characters; the client's AES key is its last 16.</summary>
        public const string DefaultDeviceId = "5f2b8c1e9a4d7f3b0e6c2a9d8b1f4e7c";

        static string playerId;

        /// <summary>The signed-in player's id (GAMELIB_PLAYER_ID); an account migration in this process replaces it.</summary>
        public static string PlayerId
        {
            get { return playerId ?? (playerId = Read(PlayerIdVariable, DefaultPlayerId)); }
            set { playerId = value; }
        }

        /// <summary>The device id (GAMELIB_DEVICE_ID).</summary>
        public static string DeviceId { get { return Read(DeviceIdVariable, DefaultDeviceId); } }

        /// <summary>The game server's API root (GAMELIB_SERVER, loopback) that keeps the free gems; null when unset.</summary>
        public static string Server { get { return Read(ServerVariable, null); } }

        static string Read(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
    }
}
