namespace DrateZa.Helpers
{
    /// <summary>
    /// What a plugin's MainMethod returns: nothing, or the hosts that replace the ones it was given.
    /// </summary>
    public enum ReturnType
    {
        Void,
        Hosts
    }

    /// <summary>
    /// A C# plugin: its header fields and its code.
    /// </summary>
    public class PluginFile
    {
        public string Name { get; set; } = string.Empty;
        public string Id { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
        public string Code { get; set; } = string.Empty;
        public string Author { get; set; } = string.Empty;
        public ReturnType ReturnType { get; set; } = ReturnType.Void;

        public PluginFile Copy()
        {
            return (PluginFile)MemberwiseClone();
        }
    }
}
