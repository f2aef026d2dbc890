/*
 * Enumerates the two social networks a value can name: Facebook and GooglePlay.
 */
namespace Fillwords.Models.Server
{
    public enum SocialNetwork
    {
        Facebook,
        GooglePlay
    }
}
