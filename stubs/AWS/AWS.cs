// Stand-in for the AWS SDK for Unity (Cognito credentials as plain state; S3 PutObjectAsync sends a real HTTP PUT through the WWW/UnityWebRequest plumbing, host map included).
using System;
using System.Collections.Generic;
using System.IO;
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
        /// <summary>
        /// The pool and region are ignored and no credentials are fetched; the SDK gets them from
        /// Cognito.
        /// </summary>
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
        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region) { }

        public void PutObjectAsync(PutObjectRequest request, AmazonServiceCallback<PutObjectRequest, PutObjectResponse> callback)
        {
            var bytes = new MemoryStream();
            using (request.InputStream) request.InputStream.CopyTo(bytes);
            var headers = new Dictionary<string, string>();
            if (request.CannedACL != null) headers["x-amz-acl"] = request.CannedACL.Value;
            UnityEngine.StandIn.Player.BeginWork();
            // The PUT goes out unsigned, carrying only the ACL header; the SDK signs each request
            // with the client's credentials, which this stub never uses.
            UnityEngine.Networking.WebJob.Start("https://" + request.BucketName + ".s3.amazonaws.com/" + request.Key, "PUT", bytes.ToArray(), headers, 0, job =>
            {
                UnityEngine.StandIn.Player.EndWork();
                callback?.Invoke(new AmazonServiceResult<PutObjectRequest, PutObjectResponse>(job.error == null ? null : new Exception(job.error)));
            });
        }
    }
}
