namespace DorlaBex.User
{
    /// <summary>
    /// What identifies the player to the server; RequestManager.SetCredentials copies it into the
    /// manager's userName, jwt and uuid.
    /// </summary>
    [System.Serializable]
    public class Credentials
    {
        public string token;
        public string username;
        public string uuid;
    }
}
