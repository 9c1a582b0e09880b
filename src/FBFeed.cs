/*
 * Wraps one FB.Feed call: callers set the public fields and Callback, then call CallFBFeed, which
 * passes every field through by name. The properties dictionary is sent only when
 * IncludeFeedProperties is true; otherwise null goes in its place.
 */
using Facebook;
using System.Collections.Generic;

/// <summary>
/// Example script of FB.Feed() method usage.
/// </summary>
public class FBFeed
{
    public FacebookDelegate Callback;

    public string FeedToId = string.Empty;
    public string FeedLink = string.Empty;
    public string FeedLinkName = string.Empty;
    public string FeedLinkCaption = string.Empty;
    public string FeedLinkDescription = string.Empty;
    public string FeedPicture = string.Empty;
    public string FeedMediaSource = string.Empty;
    public string FeedActionName = string.Empty;
    public string FeedActionLink = string.Empty;
    public string FeedReference = string.Empty;
    public bool IncludeFeedProperties = false;
    /// <summary>
    /// Starts empty and nothing in this class adds to it, so setting IncludeFeedProperties sends an
    /// empty dictionary rather than null.
    /// </summary>
    private Dictionary<string, string[]> FeedProperties = new Dictionary<string, string[]>();

    public void CallFBFeed()
    {
        Dictionary<string, string[]> feedProperties = null;
        // With the flag false, properties stays null, so no properties argument reaches the feed
        // dialog.
        if (IncludeFeedProperties)
        {
            feedProperties = FeedProperties;
        }
        FB.Feed(
            toId: FeedToId,
            link: FeedLink,
            linkName: FeedLinkName,
            linkCaption: FeedLinkCaption,
            linkDescription: FeedLinkDescription,
            picture: FeedPicture,
            mediaSource: FeedMediaSource,
            actionName: FeedActionName,
            actionLink: FeedActionLink,
            reference: FeedReference,
            properties: feedProperties,
            callback: Callback
        );
    }
}
