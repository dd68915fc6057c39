namespace Galtano.Encoding
{
    /// <summary>
    /// An encoded string. Only the type is needed here: HttpRequest_WWW keeps an unused list of them.
    /// </summary>
    [System.Serializable]
    public class ECString
    {
    }
}
