using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A player as a social platform shows them. The picture arrives after the profile: image stays
/// null until then, and onImageLoaded is raised when it is set.
/// </summary>
public class nwSocialUserProfile
{
    public string id;
    public string name;
    public Texture2D image;
    public UnityEvent onImageLoaded = new UnityEvent();

    /// <summary>
    /// Filled only on the signed-in user's profile: the friends who also play.
    /// </summary>
    public List<nwSocialUserProfile> friends = new List<nwSocialUserProfile>();

    public nwSocialUserProfile(string _id, string _name)
    {
        id = _id;
        name = _name;
    }

    public void SetImage(Texture2D _image)
    {
        image = _image;
        if (image != null)
            onImageLoaded.Invoke();
    }
}
