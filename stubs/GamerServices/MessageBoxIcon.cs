// Stands in for Microsoft.Xna.Framework.GamerServices.MessageBoxIcon (the icon of a guide
// message box), which MonoGame does not have.
namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Error,
        Alert
    }
}
