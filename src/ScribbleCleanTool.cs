/// <summary>
/// A tool that wipes marks off.
/// </summary>
public class ScribbleCleanTool : BaseTool
{
}
