/*
 * Sends GET requests to the content service through one shared HttpClient whose base address comes
 * from configuration, and checks whether any URL answers; every call blocks until the reply
 * arrives.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ZalneLin
{
    public static class HttpClass
    {
        // The content service's base address comes from appSettings in the program's App.config.
        private static readonly HttpClient client = new HttpClient { BaseAddress = new Uri(ConfigurationManager.AppSettings["ServiceBaseUrl"]) };

        /// <summary>
        /// Both values are computed once, during type initialization, and reused for the rest of
        /// the process.
        /// </summary>
        public static readonly string CurrentUserIpAddress = SystemIdentity.GetPublicIPAddress();
        public static readonly string CurrentUserMacAddress = SystemIdentity.GetMacAddress();

        public static string HttpGet(string path, string token)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, path);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            // The body is returned whatever the status code, so an error reply reaches the caller
            // as text; a failed send surfaces as an AggregateException from Result.
            using var response = client.SendAsync(request).Result;
            return response.Content.ReadAsStringAsync().Result;
        }

        public static bool IsFileServerOnline(string uri)
        {
            if (string.IsNullOrEmpty(uri))
                return false;

            try
            {
                // A separate client with a 10-second timeout; any failure, including that timeout,
                // gives false, and only a 2xx status gives true.
                using var probe = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using var response = probe.GetAsync(uri).Result;
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
