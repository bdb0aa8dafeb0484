namespace BrineLia
{
    /// <summary>
    /// The HTTP method; each name is sent as the verb.
    /// </summary>
    public enum EHTTPRequestType
    {
        GET,
        POST,
    }

    /// <summary>
    /// Content-Type or Accept of a request; None leaves the header unset.
    /// </summary>
    public enum EHTTPContentType
    {
        None,
        AppJson,
        AppWWWUrlencoded,
    }

    /// <summary>
    /// How GetHTTPSignature writes the HMAC as hex.
    /// </summary>
    public enum EHTTPSignatureType
    {
        BitConverter,
        ByteArrayToString,
    }
}
