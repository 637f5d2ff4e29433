/*
 * Holds one key and value string pair; the empty constructor leaves both null until set.
 */
namespace Prilaria.Connect.Data
{
    public class Config 
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public Config() { }
        public Config(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
