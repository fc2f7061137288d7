// Stand-in for the engine's audio mixer asset: exposed parameters that can be set and read.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            Host.Print("mixer: " + name + " = " + value.ToString(CultureInfo.InvariantCulture));
            return true;
        }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }
}
