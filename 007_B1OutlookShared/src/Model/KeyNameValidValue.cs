/*
 * Holds an integer key with a name and the database it belongs to. The full constructor chains to
 * an empty parameterless one.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class KeyNameValidValue : IKeyNameValidValue {
        public int Key { get; set; }
        public string Name { get; set; }
        public string Database { get; set; }

        public KeyNameValidValue(int key, string name, string database): this() {
            Key = key;
            Name = name;
            Database = database;
        }

        public KeyNameValidValue() {
        }
    }
}
