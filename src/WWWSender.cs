using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends web requests.
/// </summary>
public static class WWWSender
{
    /// <summary>
    /// The arguments go in the query string. The request starts at once; yield the result to wait
    /// for the answer.
    /// </summary>
    public static WWW SendGET(string url, Dictionary<string, string> args)
    {
        return new WWW(OAuth.buildURL(url, args));
    }
}
