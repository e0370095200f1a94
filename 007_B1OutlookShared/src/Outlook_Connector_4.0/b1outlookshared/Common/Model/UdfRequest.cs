/*
 * Names one user-defined field in a database, with an int Order value; both constructors only
 * assign these three values.
 */
namespace Common.Model
{
  public class UdfRequest
  {
    public string Field { get; set; }

    public string Database { get; set; }

    public int Order { get; set; }

    public UdfRequest() { }

    public UdfRequest(string field, string database, int order)
    {
      Field = field;
      Database = database;
      Order = order;
    }
  }
}
