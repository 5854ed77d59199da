/*
 * Wraps a SocialUser; the constructor stores the given reference as Info.
 */
using UnityEngine;

public class GameUser
{
    public SocialUser Info;

    public GameUser(SocialUser src)
    {
        Info = src;
    }
}
