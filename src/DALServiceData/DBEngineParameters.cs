/*
 * Plain data holders describing a stored-procedure call: engine, named connection, procedure,
 * expected table count, and named, typed parameter values.
 */
using System.Collections.Generic;

namespace DALServiceData
{
    public class QueryParameter
    {
        public string Name { get; set; } 
        public int Type { get; set; }
        public object Value { get; set; }
    }
    public class DatabaseParameters
    {
        public string DBEngine { get; set; }
        public string ConnectionStringName { get; set; }
        public string Procedure { get; set; }
        public int TablesCount { get; set; }
        public List<QueryParameter> QueryParameters { get; set; }
    }
}
