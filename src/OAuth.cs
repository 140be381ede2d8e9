using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for OAuth authentication of back end services
/// </summary>
public class OAuth {

    //Fields
    //Address for the auth to redirect to once complete
    private string mRedirectURL;
    //This unique client identifier that is set by the remote server
    private string mClientID;
    //The web address that that your clients will use to authenticate with
    private string mAuthorizeURL;
    //The web address that is used to try and get a fresh new access token
    private string mTokenURL;
    /// <summary>
    /// This reference is stored as given, so later changes by the caller are seen here.
    /// </summary>
    private Dictionary<string, string> mExtraAuthOptions;

	#region Initialization
	public OAuth(string redirectURL , string clientID , string authorizeURL , string tokenURL, Dictionary<string, string> authOptions)
	{
		this.mRedirectURL = redirectURL;
		this.mClientID = clientID;
		this.mAuthorizeURL = authorizeURL;
		this.mTokenURL = tokenURL;

		//Set the additional authorization options
		this.mExtraAuthOptions = authOptions;
	}
	#endregion

    #region Web Requests
    IEnumerator GETRequest(string url, Dictionary<string, string> args)
    {

        //Format the request url
        string fullURL = buildURL(url, args);

        //Send a web request
        WWW result = new WWW(fullURL);

        //Wait
        yield return result;

    }

    public static string buildURL(string url, Dictionary<string, string> args)
    {
        //Create the string builder and set the base URL
        System.Text.StringBuilder builder = new System.Text.StringBuilder(url);

        //The current number of args
        int count = args.Count;

        //If there are queries then add a query seperator
        if (count > 0)
            builder.Append("?");

        //Now process query strings
        int i = 0;
        foreach (KeyValuePair<string, string> arg in args)
        {
            //Append a '&' between arguments; keys and values are URL-encoded
            builder.AppendFormat("{0}={1}{2}", System.Net.WebUtility.UrlEncode(arg.Key), System.Net.WebUtility.UrlEncode(arg.Value), (i < (count - 1)) ? "&" : string.Empty);

            //Increment
            ++i;
        }

        //Return the formatted string
        return builder.ToString();
    }
    #endregion

}
