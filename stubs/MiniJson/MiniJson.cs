// Stands in for the MiniJson decoder that ships with Unity IAP: the parsing is done by LitJson,
// and the result is turned into MiniJson's shapes (Dictionary<string, object>, List<object>,
// string, double, long, bool, null).
using System.Collections.Generic;
using LitJson;

public class MiniJson
{
    public static object JsonDecode(string json)
    {
        if (json == null)
            return null;
        return Convert(JsonMapper.ToObject(json));
    }

    private static object Convert(JsonData data)
    {
        if (data == null)
            return null;
        switch (data.GetJsonType())
        {
            case JsonType.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (string key in data.Keys)
                    dict[key] = Convert(data[key]);
                return dict;
            case JsonType.Array:
                List<object> list = new List<object>();
                for (int i = 0; i < data.Count; i++)
                    list.Add(Convert(data[i]));
                return list;
            case JsonType.String:
                return (string)data;
            case JsonType.Int:
                return (long)(int)data;
            case JsonType.Long:
                return (long)data;
            case JsonType.Double:
                return (double)data;
            case JsonType.Boolean:
                return (bool)data;
            default:
                return null;
        }
    }
}
