// Stand-in for the integration host's API: the transform definition that the host hands to a
// reader or writer.
using System.Collections.Generic;
using Realisable.Utils;

namespace Realisable.JobDefinition
{
    public class TransformDefinition
    {
        public string TransformId { get; set; }

        public TransformOptions Options { get; } = new TransformOptions();
    }

    /// <summary>Option values by name; a missing option reads as null.</summary>
    public class TransformOptions : Dictionary<string, string>
    {
        public string GetProperty(string name)
        {
            return TryGetValue(name, out string value) ? value : null;
        }

        public T GetProperty<T>(string name)
        {
            return Converter.ConvertTo<T>(GetProperty(name));
        }
    }
}
