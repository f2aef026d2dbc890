/*
 * Maps a social network to the short code used in score list request paths. Any value without a
 * case throws ArgumentOutOfRangeException.
 */
using System;

namespace Fillwords.Models.Server
{
    public static class SocialNetworkExtention
    {

        public static string StringValue(this SocialNetwork socialNetwork)
        {
            switch (socialNetwork)
            {
                case SocialNetwork.Facebook:
                    return "fb";
                case SocialNetwork.GooglePlay:
                    return "gp";
            }
            throw new ArgumentOutOfRangeException();
        }
    }
}
