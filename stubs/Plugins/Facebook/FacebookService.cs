// Stands in for the Facebook sign-in service that nwSocialFacebook wraps (login dialog, friends, pictures, invite and share dialogs): nobody can sign in and there are no friends, unless a test sets an account.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public class FacebookUser
    {
        public string id;
        public string name;
        /// <summary>The profile picture; null when the account has none.</summary>
        public Texture2D picture;
        /// <summary>The friends of this account who also play.</summary>
        public List<FacebookUser> friends = new List<FacebookUser>();
    }

    /// <summary>Answers at once (the real service answers later, through the same callbacks).</summary>
    public static class FacebookService
    {
        public enum Dialog { AppRequest, ShareLink }

        /// <summary>Stand-in only: the account that the login dialog signs into; null (the default) = the player cannot sign in.</summary>
        public static FacebookUser testAccount;
        /// <summary>Stand-in only: the invite and share dialogs completed, in order.</summary>
        public static readonly List<Dialog> dialogsShown = new List<Dialog>();

        static FacebookUser s_current;

        /// <summary>Calls back with the signed-in account, or null. Without the dialog (interactive false) only an open session counts.</summary>
        public static void LogIn(bool interactive, Action<FacebookUser> callback)
        {
            if (interactive && s_current == null) s_current = testAccount;
            callback(s_current);
        }

        public static void LogOut() { s_current = null; }

        /// <summary>Calls back with the signed-in account's friends who play, or null when signed out.</summary>
        public static void GetFriends(Action<List<FacebookUser>> callback)
        {
            callback(s_current == null ? null : new List<FacebookUser>(s_current.friends));
        }

        /// <summary>Calls back with the picture of the signed-in account or one of its friends; not at all when there is none.</summary>
        public static void GetPicture(string userId, Action<Texture2D> callback)
        {
            if (s_current == null) return;
            FacebookUser user = s_current.id == userId ? s_current : s_current.friends.Find(f => f.id == userId);
            if (user != null && user.picture != null) callback(user.picture);
        }

        /// <summary>Calls back true once the dialog is completed; false when signed out.</summary>
        public static void ShowDialog(Dialog dialog, Action<bool> callback)
        {
            if (s_current != null) dialogsShown.Add(dialog);
            callback(s_current != null);
        }
    }
}
