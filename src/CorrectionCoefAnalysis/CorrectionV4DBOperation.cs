/*
 * A static wrapper that sends every call to one shared CoefAnalysis instance, which reads and
 * writes correction coefficient databases. Callers open a database by path, query or set its
 * screen information, and read, write or update rectangular areas of coefficients. They then close
 * the database. Because every method uses the same instance, any database state it keeps between
 * OpenDB and CloseDB is shared by all callers of this class.
 */
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Correction.CorrectionCoefAnalysis;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.CorrectionProtocol;

namespace CorrectionCoefAnalysis
{
    /// <summary>
    /// 数据库信息
    /// </summary>
    public class CommonDBInfo
    {
        /// <summary>
        /// Taken from GetScreenInfo for the one screen that GetDBInfo picked.
        /// </summary>
        public DatabaseDBType DatabaseDBType { get; set; }
        /// <summary>
        /// Coefficient types reported for the whole database, not for a single screen.
        /// </summary>
        public List<CoefType> TypeList { get; set; }
        /// <summary>
        /// Never null or empty when GetDBInfo returns true, because that method rejects an empty
        /// list.
        /// </summary>
        public List<string> ScreenList { get; set; }
        /// <summary>
        /// Width and Height are the dimensions of the chosen screen only, even though ScreenList
        /// may hold several screens.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public int LayerIntervalLen { get; set; }
        public int SelfLayerIntervalLen { get; set; }
    }

    /// <summary>
    /// 数据库系数封装
    /// </summary>
    public class DBCoefInfo
    {
        public string ScreenID { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public ushort[] Coef { get; set; }
    }

    public static class CorrectionV4DBOperation
    {
        /// <summary>
        /// The one instance behind every method here, so calls from anywhere in the program act on
        /// the same database state.
        /// </summary>
        static Nova.LCT.Correction.CorrectionCoefAnalysis.CoefAnalysis _coefAnalysis = new Nova.LCT.Correction.CorrectionCoefAnalysis.CoefAnalysis();

        public static bool IsV4DB(string path)
        {

            return _coefAnalysis.IsV4DB(path);
        }

        public static bool OpenDB(string path)
        {
             return _coefAnalysis.OpenDataBase(path);
        }

        public static bool CloseDB()
        {
             return _coefAnalysis.CloseDataBase();
        }

        /// <summary>
        /// 获取数据库信息
        /// </summary>
        /// <param name="commonDBInfo"></param>
        /// <param name="screenID"></param>
        /// <returns></returns>
        public static bool GetDBInfo(out CommonDBInfo commonDBInfo, string screenID="")
        {
            // Set first so that the out value is null on every failure path.
            commonDBInfo = null;
            List<CoefType> TypeList;
            List<string> ScreenList;
            // Both queries must succeed. Short-circuit evaluation means GetScreenList is not
            // called if GetDBCoefType fails.
            if (_coefAnalysis.GetDBCoefType(out TypeList) && _coefAnalysis.GetScreenList(out ScreenList))
            {
                // This check guards the ScreenList[0] fallback below, which would throw on an
                // empty list.
                if (ScreenList == null || ScreenList.Count == 0)
                {
                    SystemLogCtrl.Error("CorrectionV4DBOperation->GetDBInfo-》获取屏体ID列表异常");
                    return false;
                }

                DatabaseDBType DatabaseDBType;
                int Width;
                int Height;
                int LayerIntervalLen;
                int SelfLayerIntervalLen;
                // A null or empty screenID falls back to the first listed screen. For example, ""
                // with screens ["A","B"] reads the dimensions and interval lengths of "A".
                bool bFlag = _coefAnalysis.GetScreenInfo(string.IsNullOrEmpty(screenID) ? ScreenList[0] : screenID, out DatabaseDBType, out Width, out Height, out LayerIntervalLen, out SelfLayerIntervalLen);
                if (!bFlag)
                {
                    SystemLogCtrl.Error("CorrectionV4DBOperation->GetScreenInfo-》获取屏体信息异常");
                    return false;
                }
                // The result object is built only after all three queries succeed, so callers
                // never get a partly filled instance.
                commonDBInfo = new CommonDBInfo();
                commonDBInfo.DatabaseDBType = DatabaseDBType;
                commonDBInfo.TypeList = TypeList;
                commonDBInfo.ScreenList = ScreenList;
                commonDBInfo.Width = Width;
                commonDBInfo.Height = Height;
                commonDBInfo.LayerIntervalLen = LayerIntervalLen;
                commonDBInfo.SelfLayerIntervalLen = SelfLayerIntervalLen;
                return true;
            }
            else
            {
                // Reached when either the type query or the screen list query fails. Unlike the
                // other failures, this one is logged at Info level.
                SystemLogCtrl.Info("CorrectionV4DBOperation->GetDBInfo-》获取屏体ID列表异常");
                return false;
            }
        }

        /// <summary>
        /// 设置数据库信息
        /// </summary>
        /// <param name="databaseDBType"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        /// <param name="grayScaleList"></param>
        /// <param name="graySelfScaleList"></param>
        /// <param name="cabinetID"></param>
        /// <param name="colorMode"></param>
        /// <returns></returns>
        public static bool SetDBInfo(DatabaseDBType databaseDBType, int height, int width, uint[] grayScaleList, uint[] graySelfScaleList, string cabinetID="", int colorMode=0)
        {
            // Screen information is written before the database type. If it fails, SetDBType is
            // not attempted. The default cabinetID "" and colorMode 0 are passed through
            // unchanged.
            bool bFlag = _coefAnalysis.SetScreenInfo(databaseDBType, height, width, grayScaleList, graySelfScaleList, cabinetID, colorMode);
            if (!bFlag)
            {
                return false;
            }
            
            // The overall result is now that of SetDBType alone, because screen information has
            // already succeeded.
            bFlag = _coefAnalysis.SetDBType(databaseDBType);
            return bFlag;
        }

        /// <summary>
        /// 读取系数数据
        /// </summary>
        /// <param name="screenID"></param>
        /// <param name="coefType"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="coefArray"></param>
        /// <returns></returns>
        public static bool ReadCoefs(string screenID, CoefType2 coefType, long startX, long startY, long width, long height, out ushort[] coefArray)
        {
            // The area is given with long coordinates and a CoefType2, and the result comes back
            // as ushort values. WriteCoefs and UpdateCoefs instead take int coordinates, raw bytes
            // and a CoefType.
            return _coefAnalysis.ReadCoefsByArea(screenID, coefType, startX, startY, width, height, out coefArray);
        }

        /// <summary>
        /// 写入系数
        /// </summary>
        /// <param name="screenID"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="coef"></param>
        /// <param name="coefType"></param>
        /// <returns></returns>
        public static bool WriteCoefs(string screenID, int startX, int startY, int width, int height, byte[] coef, CoefType coefType)
        {
            return _coefAnalysis.WriteCoefs(screenID, startX, startY, width, height, coef, coefType);
        }

        /// <summary>
        /// 获取层Interval
        /// </summary>
        /// <param name="screenID"></param>
        /// <param name="grayScaleList"></param>
        /// <param name="grayIntervalList"></param>
        /// <param name="graySelfScaleList"></param>
        /// <param name="graySelfIntervalList"></param>
        /// <param name="colorMode"></param>
        /// <returns></returns>
        public static bool GetLayerInterval(string screenID, out int[] grayScaleList, out byte[] grayIntervalList, out int[] graySelfScaleList, out byte[] graySelfIntervalList, out int colorMode)
        {
            // Returns the gray-scale and self gray-scale tables with their interval bytes and the
            // color mode for one screen, straight from the analysis instance.
            return _coefAnalysis.GetLayerInterval(screenID, out grayScaleList, out grayIntervalList, out graySelfScaleList, out graySelfIntervalList, out colorMode);
        }

        /// <summary>
        /// 更新系数数据
        /// </summary>
        /// <param name="screenID"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="coef"></param>
        /// <param name="coefType"></param>
        /// <returns></returns>
        public static bool UpdateCoefs(string screenID, int startX, int startY, int width, int height, byte[] coef, CoefType coefType)
        {
            // Self coefficients go to a separate update call that takes no type argument. Every
            // other CoefType goes to UpdateCoefsToDB together with its type.
            if (coefType == CoefType.Self)
            {
                return _coefAnalysis.UpdateCoefsToDBSelf(screenID, startX, startY, width, height, coef);
            }
            else
            {
                return _coefAnalysis.UpdateCoefsToDB(screenID, startX, startY, width, height, coef, coefType);
            }
        }
    }
}
