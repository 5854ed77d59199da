namespace Network
{
    /// <summary>
    /// The method byte of the battle server's packets, client requests and server pushes alike.
    /// </summary>
    public enum ProcedureType : byte
    {
        CLIENT_CONNECT = 1,
        CLIENT_BUY_WEAPON = 2,
        CLIENT_UPGRADE_WEAPON = 3,
        CLIENT_RELOAD_WEAPON = 4,
        CLIENT_PLAYER_SHOOT = 5,
        CLIENT_MOVE = 6,
        CLIENT_USER_EMOJI = 7,
        CLIENT_SERVER_SYNC = 8,
        CLIENT_SERVER_SHOP_STATE = 9,
        CLIENT_SERVER_UPDATE_WORLD = 10,
        SERVER_PLAYER_OUT = 11,
        SERVER_END_BATTLE = 12,
        SERVER_END_BATTLE_REWARD = 13,
        SERVER_ITEM_SPAWN = 14,
        SERVER_ITEM_PICKUP = 15,
        SERVER_MESSAGE = 16,
        SERVER_PLAYER_SHOP = 17,
        SERVER_PLAYER_SPAWN = 18,
        SERVER_USER_EMOJI = 19,
        SERVER_USER_KILL_INFO = 20
    }
}
