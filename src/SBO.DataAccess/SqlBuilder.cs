using System.Text;

namespace Elderix.Utilities
{
    /// <summary>Builds SQL a line at a time: each AppendFormat adds one line.</summary>
    public class SqlBuilder
    {
        private readonly StringBuilder _sql = new StringBuilder();

        public void AppendFormat(string format, params object[] args)
        {
            if (args.Length == 0)
            {
                _sql.AppendLine(format);
            }
            else
            {
                _sql.AppendFormat(format, args).AppendLine();
            }
        }

        public override string ToString()
        {
            return _sql.ToString();
        }
    }
}
