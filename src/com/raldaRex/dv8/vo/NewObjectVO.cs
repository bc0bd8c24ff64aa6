/*
 * Describes a newly placed object: its type; its unique, temporary and core ids; its owner and
 * map; and its position, rotation, level and readiness.
 */
namespace com.raldaRex.dv8.vo
{
    using Sfs2X.Entities.Data;

    public class NewObjectVO : VOBase, IVOIn
    {
        //  NOTE - UNIQUE ID POSITION IS FIXED IN THE API? DO NOT POSITION CHANGE IT!
        public string type;
        public string uniqueId;
        public string tempId;
        public string coreId;
        public string playerId;
        public string playerMapId;
        public bool readyToUse;
        public string id;
        public int timeStamp;
        public int rotation;
        public int level;
        public int col;
        public int row;


        public NewObjectVO()
        {
        }

        /// <summary>
        /// Makes a placeholder for coreData: type and coreId come from it, every other id is "0",
        /// position and rotation are 0, and readyToUse is true. uniqueId stays null and level stays
        /// 0.
        /// </summary>
        public static NewObjectVO Blank(GridObjectVO coreData)
        {
            NewObjectVO vo = new NewObjectVO();
            vo.type = coreData.type();
            vo.tempId = "0";
            vo.coreId = coreData.id;
            vo.playerId = "0";
            vo.playerMapId = "0";
            vo.readyToUse = true;
            vo.id = "0";
            vo.timeStamp = 0;
            vo.rotation = 0;
            vo.col = 0;
            vo.row = 0;
            return vo;
        }
    }
}
