/*
 * Sends HTTP requests and returns the response body as a string, turning every failure into an
 * InvalidOperationException. PostFormAsync encodes a string dictionary as a form body through
 * ConvertToContent. GetJsonAsync and GetPlainTextAsync differ only in the Accept media type they
 * hand to GetAsync. Each call creates and disposes its own HttpClient, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Topten.JsonKit;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

internal static class ApiClient
{
    /// <summary>
    /// Null data gives null, so the request is sent with no body. A Dictionary&lt;string,
    /// string&gt; becomes escaped key=value pairs joined by '&amp;', so {a: "b c", d: "e"} gives
    /// "a=b%20c&amp;d=e". Any other type throws NotSupportedException, which the caller then wraps.
    /// </summary>
    static HttpContent ConvertToContent(object data)
    {
        if (data == null)
            return null;

        if (data is Dictionary<string, string>)
        {
            var dict = data as Dictionary<string, string>;
            var sb = new StringBuilder();
            foreach (var i in dict)
            {
                if (sb.Length > 0)
                    sb.Append('&');
                sb.Append(Uri.EscapeDataString(i.Key));
                sb.Append('=');
                sb.Append(Uri.EscapeDataString(i.Value));
            }
            return new StringContent(sb.ToString()) { Headers = { ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded") } };
        }
        else
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// A 2xx reply returns its body. A 400 reply throws with the Message field of its JSON body.
    /// Any other status throws a translated message that carries the numeric code.
    /// </summary>
    public static async Task<string> PostFormAsync(string url, Dictionary<string, string> data)
    {
        // The outer filter skips InvalidOperationException, so the messages built below pass out
        // unchanged. Transport errors and NotSupportedException are wrapped, with the original
        // kept as the inner exception.
        try
        {
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ProtocolUtils.ContentType));
                var response = await client.PostAsync(url, ConvertToContent(data));
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // If the 400 body does not parse as JSON, the parse error is caught below and
                    // replaced by the generic status-code message.
                    try
                    {
                        var json = Json.Parse<Dictionary<string, object>>(content);
                        throw new InvalidOperationException(json.GetPath<string>("Message", null));
                    }
                    catch (Exception x) when (x is not InvalidOperationException)
                    {
                        throw new InvalidOperationException(string.Format(Localizer.Translate("An unknown error has occurred with status code {0}", null), (int)response.StatusCode));
                    }
                }

                throw new InvalidOperationException(string.Format(Localizer.Translate("An unknown error has occurred with status code {0}", null), (int)response.StatusCode));
            }
        }
        catch (Exception x) when (x is not InvalidOperationException)
        {
            throw new InvalidOperationException($"Server communication error: {x.Message}", x);
        }
    }

    /// <summary>
    /// Uses the same status handling as PostFormAsync, but sends a GET with the given Accept media
    /// type.
    /// </summary>
    static async Task<string> GetAsync(string url, string mediaType)
    {
        try
        {
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(mediaType));
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content.ReadAsStringAsync();
                }

                if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    try
                    {
                        var json = Json.Parse<Dictionary<string, object>>(content);
                        throw new InvalidOperationException(json.GetPath<string>("Message", null));
                    }
                    catch (Exception x) when (x is not InvalidOperationException)
                    {
                        throw new InvalidOperationException(string.Format(Localizer.Translate("An unknown error has occurred with status code {0}", null), (int)response.StatusCode));
                    }
                }

                throw new InvalidOperationException(string.Format(Localizer.Translate("An unknown error has occurred with status code {0}", null), (int)response.StatusCode));
            }
        }
        catch (Exception x) when (x is not InvalidOperationException)
        {
            throw new InvalidOperationException($"Server communication error: {x.Message}", x);
        }
    }

    public static Task<string> GetJsonAsync(string url)
    {
        return GetAsync(url, ProtocolUtils.ContentType);
    }

    /// <summary>
    /// Only the Accept header differs from GetJsonAsync.
    /// </summary>
    public static Task<string> GetPlainTextAsync(string url)
    {
        return GetAsync(url, ProtocolUtils.ContentTypeBlob);
    }

}
