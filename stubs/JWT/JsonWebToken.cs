// Stand-in for the UnityEngine.JWT library (a real compact JWT signed with the BCL's HMAC).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.JWT
{
    public enum JwtHashAlgorithm { HS256, HS384, HS512 }

    public class DefaultJsonSerializer
    {
        public string Serialize(object obj) => JsonUtility.ToJson(obj);
    }

    public static class JsonWebToken
    {
        public static string Encode(object payload, string key, JwtHashAlgorithm algorithm)
        {
            string body = payload as string ?? new DefaultJsonSerializer().Serialize(payload);
            string input = B64("{\"alg\":\"" + algorithm + "\",\"typ\":\"JWT\"}") + "." + B64(body);
            byte[] k = Encoding.UTF8.GetBytes(key), data = Encoding.UTF8.GetBytes(input);
            byte[] sig = algorithm == JwtHashAlgorithm.HS256 ? HMACSHA256.HashData(k, data)
                : algorithm == JwtHashAlgorithm.HS384 ? HMACSHA384.HashData(k, data) : HMACSHA512.HashData(k, data);
            return input + "." + B64(sig);
        }

        static string B64(string s) => B64(Encoding.UTF8.GetBytes(s));
        static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
