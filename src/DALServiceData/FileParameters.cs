/*
 * An empty base type with two subclasses, carrying either a JSON file path or procedure
 * DatabaseParameters.
 */
namespace DALServiceData
{
    public class FileParameters
    {
    }

    public class JSONFileParameters : FileParameters
    {
        public string JSONFile { get; set; }
    }

    public class ProcedureParameters : FileParameters 
    {
        public DatabaseParameters DatabaseParameters { get; set; }
    }
}
