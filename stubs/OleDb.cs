// Stand-in for the two System.Data.OleDb types the site's code names: Mono's System.Data leaves OleDb
// unimplemented (every constructor throws NotImplementedException), and DBUtility.DbHelperSQL runs the
// callers' Access SQL on SQLite, binding only each parameter's value in order. Declared in the site's own
// assembly, these take the place of the framework's types for the callers (warning CS0436).
namespace System.Data.OleDb
{
    public enum OleDbType
    {
        Date = 7,
        Integer = 3,
        LongVarChar = 201,
        VarChar = 200
    }

    public class OleDbParameter
    {
        public OleDbParameter(string name, OleDbType dataType)
        {
        }

        public OleDbParameter(string name, OleDbType dataType, int size)
        {
        }

        public object Value { get; set; }
    }
}
