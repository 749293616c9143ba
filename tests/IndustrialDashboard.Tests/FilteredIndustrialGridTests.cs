/*
 * Checks the markup the filtered grid web part renders. Without a stored procedure it shows a
 * prompt for one; with one it writes a stylesheet link, a script tag and inline script variables
 * built from its properties. Render sends the control's own RenderControl output to a string, so
 * each test only searches text.
 */
using System.IO;
using System.Web.UI;
using Xunit;
using WebPart = FilteredIndustrialGrid.FilteredIndustrialGrid;

public class FilteredIndustrialGridTests
{
    /// <summary>
    /// Writes the whole control through an HtmlTextWriter over a StringWriter and returns the text.
    /// The assertions are exact substring matches, so quoting, spacing and attribute order in the
    /// expected strings must match the rendered output to the character.
    /// </summary>
    static string Render(WebPart part)
    {
        StringWriter output = new StringWriter();
        part.RenderControl(new HtmlTextWriter(output));
        return output.ToString();
    }

    [Fact]
    public void WithoutDataSourceItAsksForOne()
    {
        WebPart part = new WebPart();
        part.url = "http://dashboard/ID";

        Assert.Contains("Please enter a valid url and store procedure name", Render(part));
    }

    [Fact]
    public void EmbedsTheGridUnderTheUrl()
    {
        WebPart part = new WebPart();
        part.url = "http://dashboard/ID";
        part.storeProcedure = "dbo.Line'Production";
        part.pickerChoice = WebPart.pickerEnum.DropDownPicker;
        part.ddpSp = "dbo.Lines";
        part.ddpFilter = "Line,Shift";
        part.colorPickerChoice = WebPart.colorScheme.Orange;

        string markup = Render(part);

        Assert.DoesNotContain("Please enter a valid url", markup);
        Assert.Contains("<link type=\"text/css\" href=\"http://dashboard/ID/Styles/IndustrialDashboard.css\" rel=\"stylesheet\" />", markup);
        Assert.Contains("<script src=\"http://dashboard/ID/Widgets/IndustrialGrid/Scripts/IndustrialGrid.js\" type=\"text/javascript\"></script>", markup);
        Assert.Contains("var url = 'http://dashboard/ID';", markup);
        // svcUrl is put together in the browser from the url variable plus the service path, not
        // joined in C# before rendering.
        Assert.Contains("var svcUrl = url + '/DALService.svc/CallProcedure';", markup);
        Assert.Contains("var sProcedure = 'dbo.Line\\u0027Production';", markup);
        Assert.Contains("var pickerChoice = 'DropDownPicker';", markup);
        Assert.Contains("var ddpSp = 'dbo.Lines';", markup);
        Assert.Contains("var ddpFilter = 'Line,Shift';", markup);
        Assert.Contains("var colorSchemeChoice = 'Orange';", markup);
        // The Orange colour choice picks the stylesheet IndustrialGridOrange.css under the
        // widget's folder at the given url.
        Assert.Contains("link.href = 'http://dashboard/ID/Widgets/IndustrialGrid/Styles/IndustrialGridOrange.css';", markup);
    }
}
