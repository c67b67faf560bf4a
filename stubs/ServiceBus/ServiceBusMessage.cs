// Stand-in for the service bus message library: the JSON encoder and decoder that src/ calls, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace BELROREL.DICOMSDK.ServiceBusMessage
{
    public class FastMessageEncoder
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string this[string name]
        {
            set { _values[name] = value; }
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(_values);
        }
    }

    public class JsonDecoder<T>
    {
        private readonly string _json;

        public JsonDecoder(string json)
        {
            _json = json;
        }

        public List<T> GetValue()
        {
            return JsonSerializer.Deserialize<List<T>>(_json);
        }
    }
}
