/*
 * A visual effect: id and name, display and sound library and class names, and hue, saturation,
 * contrast and brightness values.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class EffectVO : VOBase, IVOIn
    {

        public string id;
        public string name;
        public string libraryName;
        public string className;
        public string soundLibraryName;
        public string soundClassName;
        public int hue;
        public int saturation;
        public int contrast;
        public int brightness;

        public EffectVO()
        {
        }
    }
}
