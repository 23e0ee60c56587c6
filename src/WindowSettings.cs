namespace TrackpadHttpResponse
{
    /// <summary>
    /// What is saved of a window.
    /// </summary>
    public class WindowSettings
    {
        public string workspaceId = "";
        public string appId = "";
        public string guid = "";
        public float[] position;
        public float[] scale;
        public int[] contentResolution;
        public string url = "";
        public string title = "";
    }
}
