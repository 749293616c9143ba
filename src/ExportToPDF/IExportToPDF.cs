/*
 * Contract for rendering a widget's data string into a given MigraDoc document and table layout.
 */
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace ExportToPDF
{
    public interface IExportToPDF
    {
        void ExportToPDF(Document DocMigra, Table tableLayout, string widgetData);
    }
}
