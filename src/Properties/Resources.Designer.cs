namespace me_tabbed.Properties
{
// The strongly typed resources of Properties/Resources.resx.
internal class Resources
{
    private static System.Resources.ResourceManager resourceMan;

    internal static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new System.Resources.ResourceManager("me_tabbed.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }
    }

    internal static System.Drawing.Bitmap verticle_line
    {
        get
        {
            return ((System.Drawing.Bitmap)(ResourceManager.GetObject("verticle_line")));
        }
    }
}

}
