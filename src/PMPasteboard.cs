/*
 * CheckThatAppExist always answers false, and SendInfoThatAppExist ignores its app id.
 */
using UnityEngine;
using PM.Utils;

public class PMPasteboard 
{

    public static void SendInfoThatAppExist(string appid)
    {
        
    }

    public static bool CheckThatAppExist(string appid)
    {
        return false;
    }
}
