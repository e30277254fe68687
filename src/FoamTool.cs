/// <summary>
/// A tool that covers a surface in foam.
/// </summary>
public class FoamTool : BaseTool
{
    public float completePecent;
}
