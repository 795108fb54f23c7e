/*
 * Serializable LAN controller configuration in two groups. The server settings are the client
 * limit, whether to stop broadcasting when full, the server id and the highest client id. The
 * client settings are whether to stop listening once a server is found and whether to connect
 * automatically.
 */
using UnityEngine;
using System;

namespace InputManagement
{
    [Serializable]
    public class LanControllerClientSettings
    {
        public bool stopListeningOnServerFound;

        public bool connectAutomatically;
    }

    [Serializable]
    public class LanControllerServerSettings
    {
        public int maxConnectedClients;

        public bool stopBroadcastingWhenFull;

        public int serverId;

        public int maxClientId;
    }

    [Serializable]
    public class LanControllerSettings
    {
        public LanControllerServerSettings serverSettings;

        public LanControllerClientSettings clientSettings;
    }
}
