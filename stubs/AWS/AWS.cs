// Stand-in for the AWS SDK for Unity (Cognito credentials as plain state; S3 PutObjectAsync sends a real HTTP PUT through the GAME_HOST_MAP host map).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3.Model;
using UnityEngine;

namespace Amazon
{
    public static class UnityInitializer
    {
        public static void AttachToGameObject(GameObject gameObject) { }
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWebRequest }
        public static HttpClientOption HttpClient { get; set; }
    }

    public class RegionEndpoint
    {
        static readonly Dictionary<string, RegionEndpoint> all = new Dictionary<string, RegionEndpoint>();
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1"), SAEast1 = new RegionEndpoint("sa-east-1");
        RegionEndpoint(string name) { SystemName = name; all[name] = this; }
        public string SystemName { get; }
        public static RegionEndpoint GetBySystemName(string systemName) { lock (all) return all.TryGetValue(systemName, out var r) ? r : new RegionEndpoint(systemName); }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials { }
    public abstract class AmazonWebServiceRequest { }

    public abstract class AmazonWebServiceResponse { }

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }
    }
}

namespace Amazon.S3.Model
{
    public class PutObjectRequest : AmazonWebServiceRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public Stream InputStream { get; set; }
        public S3CannedACL CannedACL { get; set; }
    }

    public class PutObjectResponse : AmazonWebServiceResponse { }
}

namespace Amazon.S3
{
    public class S3CannedACL
    {
        public static readonly S3CannedACL Private = new S3CannedACL("private");
        S3CannedACL(string value) { Value = value; }
        public string Value { get; }
    }

    public class AmazonS3Client
    {
        static readonly HttpClient http = new HttpClient();
        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region) { }

        public void PutObjectAsync(PutObjectRequest request, AmazonServiceCallback<PutObjectRequest, PutObjectResponse> callback)
        {
            UnityEngine.StandIn.Player.BeginWork();
            Task.Run(async () =>
            {
                Exception error = null;
                try
                {
                    var bytes = new MemoryStream();
                    using (request.InputStream) request.InputStream.CopyTo(bytes);
                    var url = new Uri("https://" + request.BucketName + ".s3.amazonaws.com/" + request.Key);
                    var msg = new HttpRequestMessage(HttpMethod.Put, UnityEngine.Networking.HostMap.Apply(url, out _)) { Content = new ByteArrayContent(bytes.ToArray()) };
                    msg.Headers.Host = url.Authority;
                    if (request.CannedACL != null) msg.Headers.Add("x-amz-acl", request.CannedACL.Value);
                    using var reply = await http.SendAsync(msg);
                    if (!reply.IsSuccessStatusCode) throw new Exception(await reply.Content.ReadAsStringAsync());
                }
                catch (Exception e) { error = e; }
                UnityEngine.StandIn.Player.RunOnMainThread(() => callback?.Invoke(new AmazonServiceResult<PutObjectRequest, PutObjectResponse>(error)));
                UnityEngine.StandIn.Player.EndWork();
            });
        }
    }
}
