/*
 * Maps JSON-RPC notifications to plain classes through System.Text.Json attributes that tie each
 * property to its snake_case JSON key. The envelope holds a Params object, which holds one
 * AppResult, so readers go through response.Params.Result. WebSocketClient deserializes every text
 * message into this envelope and uses Method to choose between download progress and window
 * actions.
 */
using System.Text.Json.Serialization;
using System;
using System.Net.WebSockets;

public class JsonRpcWebsocketResponse
{
    [JsonPropertyName("jsonrpc")]
    public string JsonRpc { get; set; }

    [JsonPropertyName("method")]
    public string Method { get; set; }

    [JsonPropertyName("params")]
    public JsonRpcWebsocketParams Params { get; set; }
}

public class JsonRpcWebsocketParams
{
    [JsonPropertyName("subscription")]
    public long Subscription { get; set; }

    [JsonPropertyName("result")]
    public AppResult Result { get; set; }
}

public class AppResult
{
    [JsonPropertyName("app_id")]
    public string AppId { get; set; }

    [JsonPropertyName("app_name")]
    public string AppName { get; set; }

    /// <summary>
    /// Nullable, so a missing key or a JSON null leaves it null instead of zero; TotalSize works
    /// the same way.
    /// </summary>
    [JsonPropertyName("downloaded")]
    public long? Downloaded { get; set; }

    [JsonPropertyName("percentage")]
    public float Percentage { get; set; }

    [JsonPropertyName("container_version")]
    public string ContainerVersion { get; set; }

    [JsonPropertyName("total_size")]
    public long? TotalSize { get; set; }

    [JsonPropertyName("status")]
    public string Status { get; set; }

    [JsonPropertyName("action")]
    public string Action { get; set; }

    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("title")]
    public string Title { get; set; }

    /// <summary>
    /// Not nullable, so a missing key reads as false, and WebSocketClient then closes the action
    /// windows whose title matches.
    /// </summary>
    [JsonPropertyName("active")]
    public bool Active { get; set; }

    [JsonPropertyName("position")]
    public string Position { get; set; }

    /// <summary>
    /// WebSocketClient adds indexes 0 and 1 to the mouse's world x and y, and reads Size indexes 0
    /// to 2, when it creates an action window.
    /// </summary>
    [JsonPropertyName("coordinates")]
    public float[] Coordinates { get; set; }

    [JsonPropertyName("size")]
    public float[] Size { get; set; }

    [JsonPropertyName("content_resolution")]
    public int[] ContentResolution { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("url")]
    public string Url { get; set; }
}
