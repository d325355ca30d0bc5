/*
 * Builds download URLs for remote content. The group, version and name go into the query string
 * along with a token and the salt that produced it. The token is a chain of Base64-encoded SHA-256
 * hashes over the salt, the combined key, the content name and the content version, so the same
 * inputs with the same salt always give the same token. The salt comes from a pluggable generator,
 * and the default one makes a fresh salt on every call.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SamplerScripts.AdditionalContent
{

    public static class AdditionalContentEndPoint
    {
        /// <summary>
        /// One shared instance serves every call of the three-argument GenerateUrl, so its hasher
        /// and encoder are reused across calls.
        /// </summary>
        private static readonly SaltGenerator StaticRandomSaltGenerator = new RandomSaltGenerator();

        private const String KeyPart1 = "YOUR_CONTENT_KEY_PART_1";
        private const String KeyPart2 = "YOUR_CONTENT_KEY_PART_2";

        public enum ContentGroup
        {
            Config,
            AssetBundle,
            SamplePack
        }

        public interface SaltGenerator
        {
            String GenerateSalt();
        }

        public class TokenHolder
        {
            public readonly String Value;
            public readonly String Salt;

            public TokenHolder(String value, String salt)
            {
                Value = value;
                Salt = salt;
            }
        }

        /// <summary>
        /// The placeholders are filled in the order group, version, name, token, salt, which must
        /// match the argument order of the String.Format call in GenerateUrl.
        /// </summary>
        private const String EndPointContent = "https://content.example/content" +
                                               "?g={0}&v={1}&cn={2}&t={3}&s={4}";

        public static String GenerateUrl(
            ContentGroup contentGroup, String contentVersion, String contentName)
        {
            return GenerateUrl(contentGroup, contentVersion, contentName, StaticRandomSaltGenerator);
        }

        /// <summary>
        /// Taking the salt source as a parameter lets a caller pass a generator that returns a
        /// fixed salt, which makes the resulting URL repeatable.
        /// </summary>
        public static String GenerateUrl(
            ContentGroup contentGroup, String contentVersion, String contentName, SaltGenerator saltGenerator)
        {
            String group = ConvertContentGroupToString(contentGroup);
            TokenHolder tokenHolder = GenerateTokenHolder(
                KeyPart1 + KeyPart2, contentVersion, contentName, saltGenerator);
            // Token and salt are URL-escaped because Base64 output can contain '+', '/' and '=',
            // which have meaning in a query string.
            return String.Format(EndPointContent, group, contentVersion, contentName,
                WWW.EscapeURL(tokenHolder.Value), WWW.EscapeURL(tokenHolder.Salt));
        }

        public static TokenHolder GenerateTokenHolder(
            String key, String contentVersion, String contentName, SaltGenerator saltGenerator)
        {
            var ue = new UTF8Encoding();

            SHA256Managed sha256 = new SHA256Managed();
            String salt = saltGenerator.GenerateSalt();
            // Innermost first, with H as Base64(SHA-256(UTF-8)): t1 = H(H(salt) + H(key)), t2 =
            // H(t1 + H(contentName)), token = H(t2 + H(contentVersion)). Changing any input, or
            // the order, changes the token.
            String token = B64EncodedSha256Hash(
                B64EncodedSha256Hash(B64EncodedSha256Hash(B64EncodedSha256Hash(salt, sha256, ue)
                            + B64EncodedSha256Hash(key, sha256, ue), sha256, ue)
                    + B64EncodedSha256Hash(contentName, sha256, ue), sha256, ue)
                + B64EncodedSha256Hash(contentVersion, sha256, ue), sha256, ue);
            return new TokenHolder(token, salt);
        }

        private static String B64EncodedSha256Hash(String message, SHA256 sha256, UTF8Encoding ue)
        {
            // A SHA-256 digest is 32 bytes, so every result is a 44-character Base64 string ending
            // in one '='.
            return Convert.ToBase64String(sha256.ComputeHash(ue.GetBytes(message)));
        }

        private static String ConvertContentGroupToString(ContentGroup contentGroup)
        {
            switch (contentGroup)
            {
                case ContentGroup.Config: return "config";
                case ContentGroup.AssetBundle: return "asset-bundle";
                case ContentGroup.SamplePack: return "sample-pack";
                default:
                    // Reached only by a ContentGroup value outside the three named members, for
                    // example an int cast to the enum.
                    throw new ArgumentException("Unknown content group : " + contentGroup);
            }
        }

        private class RandomSaltGenerator : SaltGenerator
        {
            private readonly SHA256 _sha256;
            private readonly UTF8Encoding _utf8;

            public RandomSaltGenerator()
            {
                _sha256 = new SHA256Managed();
                _utf8 = new UTF8Encoding();
            }

            public String GenerateSalt()
            {
                // A random double and a new GUID are joined as text and hashed, so the salt is
                // always a 44-character Base64 string whatever the length of that text.
                double precursorRandom = new System.Random().NextDouble();
                Guid guidSalt = Guid.NewGuid();
                return B64EncodedSha256Hash(precursorRandom + guidSalt.ToString(), _sha256, _utf8);
            }
        }
    }
}
