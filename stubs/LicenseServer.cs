/*
 * Stand-in for the licence server and its client library, which can't be had here. There is no
 * licence server, so every request is refused, with a reason built from the request.
 */
namespace LicenseServer
{
    public sealed class Response
    {
        public bool Accepted;
        public string Reason;
        public int NumLicenses;
        public int NumFeatures;
    }

    public static class Client
    {
        /// <summary>
        /// kind is "activate" or "deactivate".
        /// </summary>
        public static Response Send(string kind, string activationCode, string hostId, string feature, string name, string organization, string email)
        {
            return new Response
            {
                Accepted = false,
                Reason = "The licence server refused to " + kind + " " + feature + " with activation code " + activationCode +
                    " on host " + hostId + " for " + name + " <" + email + ">.",
            };
        }
    }
}
