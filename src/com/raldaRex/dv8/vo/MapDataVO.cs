/*
 * Map layout data: id, name, attack border, grid size in rows and columns, and background library
 * and class.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

  
    public class MapDataVO : VOBase, IVOIn
    {

        public int id;
        public string name;
        public int attackBorder;
        public int numRows;
        public int numCols;
        public string bgLibraryName;
        public string bgClassName;


        public MapDataVO()
        {
        }
    }
}
