// Stand-in for the correction-coefficient database library Nova.LCT.Correction.CorrectionCoefAnalysis (CoefAnalysis),
// which part 010 wraps. It keeps a V4 database as an SQLite file (Microsoft.Data.Sqlite over the system libsqlite3):
// table DBInfo (version, database type), Screen (size, gray layers, colour mode per screen ID) and Coef (one row of
// coefficient bytes per screen, type and pixel).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Nova.LCT.GigabitSystem.Log;

namespace Nova.LCT.Correction.CorrectionCoefAnalysis
{
    public enum CoefType
    {
        Brightness = 0,
        Chroma = 1,
        Self = 2
    }

    /// <summary>读系数用的类型；取值与 CoefType 相同</summary>
    public enum CoefType2
    {
        Brightness = CoefType.Brightness,
        Chroma = CoefType.Chroma,
        Self = CoefType.Self
    }

    public enum DatabaseDBType
    {
        Normal = 0,
        MultiLayer = 1
    }

    public class CoefAnalysis
    {
        const string Version = "4";
        SqliteConnection _conn;

        static SqliteConnection Connect(string path, SqliteOpenMode mode)
        {
            return new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false }.ToString());
        }

        static SqliteCommand Cmd(SqliteConnection conn, string sql, params object[] args)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("$p" + i, args[i]);
            return cmd;
        }

        bool Fail(string where, Exception ex)
        {
            SystemLogCtrl.Error("CoefAnalysis->" + where + ": " + ex.Message);
            return false;
        }

        public bool IsV4DB(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                using (var conn = Connect(path, SqliteOpenMode.ReadOnly))
                {
                    conn.Open();
                    return Version.Equals(Cmd(conn, "SELECT Value FROM DBInfo WHERE Key = 'Version'").ExecuteScalar());
                }
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        public bool OpenDataBase(string path)
        {
            CloseDataBase();
            try
            {
                _conn = Connect(path, SqliteOpenMode.ReadWriteCreate);
                _conn.Open();
                Cmd(_conn, "CREATE TABLE IF NOT EXISTS DBInfo(Key TEXT PRIMARY KEY, Value TEXT);" +
                    "CREATE TABLE IF NOT EXISTS Screen(ScreenID TEXT PRIMARY KEY, DBType INTEGER, Width INTEGER, Height INTEGER, ColorMode INTEGER, GrayScale TEXT, GraySelfScale TEXT);" +
                    "CREATE TABLE IF NOT EXISTS Coef(ScreenID TEXT, Type INTEGER, X INTEGER, Y INTEGER, Data BLOB, PRIMARY KEY(ScreenID, Type, X, Y));" +
                    "INSERT OR IGNORE INTO DBInfo VALUES('Version', $p0);", Version).ExecuteNonQuery();
                return true;
            }
            catch (SqliteException ex)
            {
                CloseDataBase();
                return Fail("OpenDataBase", ex);
            }
        }

        public bool CloseDataBase()
        {
            if (_conn != null)
                _conn.Dispose();
            _conn = null;
            return true;
        }

        public bool GetDBCoefType(out List<CoefType> typeList)
        {
            typeList = null;
            if (_conn == null)
                return false;
            typeList = new List<CoefType>();
            using (var r = Cmd(_conn, "SELECT DISTINCT Type FROM Coef ORDER BY Type").ExecuteReader())
                while (r.Read())
                    typeList.Add((CoefType)r.GetInt32(0));
            return true;
        }

        public bool GetScreenList(out List<string> screenList)
        {
            screenList = null;
            if (_conn == null)
                return false;
            screenList = new List<string>();
            using (var r = Cmd(_conn, "SELECT ScreenID FROM Screen ORDER BY rowid").ExecuteReader())
                while (r.Read())
                    screenList.Add(r.GetString(0));
            return true;
        }

        /// <summary>屏体一行：类型、宽、高、颜色模式、灰度层、自校正灰度层；没有此屏时为 null</summary>
        object[] ReadScreen(string screenID)
        {
            if (_conn == null)
                return null;
            using (var r = Cmd(_conn, "SELECT DBType, Width, Height, ColorMode, GrayScale, GraySelfScale FROM Screen WHERE ScreenID = $p0", screenID ?? "").ExecuteReader())
            {
                if (!r.Read())
                    return null;
                var row = new object[6];
                r.GetValues(row);
                return row;
            }
        }

        static int[] Layers(object text)
        {
            return ((string)text).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        }

        public bool GetScreenInfo(string screenID, out DatabaseDBType dbType, out int width, out int height, out int layerIntervalLen, out int selfLayerIntervalLen)
        {
            dbType = DatabaseDBType.Normal;
            width = height = layerIntervalLen = selfLayerIntervalLen = 0;
            var row = ReadScreen(screenID);
            if (row == null)
                return false;
            dbType = (DatabaseDBType)Convert.ToInt32(row[0]);
            width = Convert.ToInt32(row[1]);
            height = Convert.ToInt32(row[2]);
            layerIntervalLen = Layers(row[4]).Length;
            selfLayerIntervalLen = Layers(row[5]).Length;
            return true;
        }

        public bool SetScreenInfo(DatabaseDBType dbType, int height, int width, uint[] grayScaleList, uint[] graySelfScaleList, string cabinetID, int colorMode)
        {
            if (_conn == null || width <= 0 || height <= 0)
                return false;
            Cmd(_conn, "INSERT OR REPLACE INTO Screen VALUES($p0, $p1, $p2, $p3, $p4, $p5, $p6)", cabinetID ?? "", (int)dbType, width, height, colorMode,
                string.Join(",", grayScaleList ?? new uint[0]), string.Join(",", graySelfScaleList ?? new uint[0])).ExecuteNonQuery();
            return true;
        }

        public bool SetDBType(DatabaseDBType dbType)
        {
            if (_conn == null)
                return false;
            Cmd(_conn, "INSERT OR REPLACE INTO DBInfo VALUES('DBType', $p0)", ((int)dbType).ToString()).ExecuteNonQuery();
            return true;
        }

        /// <summary>区域在屏内且非空</summary>
        bool InScreen(string screenID, long x, long y, long w, long h)
        {
            var row = ReadScreen(screenID);
            return row != null && x >= 0 && y >= 0 && w > 0 && h > 0 && x + w <= Convert.ToInt64(row[1]) && y + h <= Convert.ToInt64(row[2]);
        }

        /// <summary>按行优先读出区域内每个像素的系数（小端 ushort）；区域内有像素没有系数时失败</summary>
        public bool ReadCoefsByArea(string screenID, CoefType2 coefType, long startX, long startY, long width, long height, out ushort[] coefArray)
        {
            coefArray = null;
            if (!InScreen(screenID, startX, startY, width, height))
                return false;
            ushort[] result = null;
            long count = 0;
            using (var r = Cmd(_conn, "SELECT X, Y, Data FROM Coef WHERE ScreenID = $p0 AND Type = $p1 AND X >= $p2 AND X < $p3 AND Y >= $p4 AND Y < $p5",
                screenID, (int)coefType, startX, startX + width, startY, startY + height).ExecuteReader())
            {
                while (r.Read())
                {
                    var data = (byte[])r.GetValue(2);
                    int n = data.Length / 2;
                    if (result == null)
                        result = new ushort[width * height * n];
                    long at = ((r.GetInt64(1) - startY) * width + r.GetInt64(0) - startX) * n;
                    for (int i = 0; i < n && at + i < result.Length; i++)
                        result[at + i] = BitConverter.ToUInt16(data, i * 2);
                    count++;
                }
            }
            if (count != width * height)
                return false;
            coefArray = result;
            return true;
        }

        /// <summary>把区域的系数（每像素同样多的字节，按行优先）写入库；update 为真时只改已有的像素</summary>
        bool Store(string where, bool update, string screenID, int startX, int startY, int width, int height, byte[] coef, CoefType coefType)
        {
            if (coef == null || !InScreen(screenID, startX, startY, width, height) || coef.Length % (width * height) != 0)
                return false;
            int n = coef.Length / (width * height);
            string sql = update ? "UPDATE Coef SET Data = $p4 WHERE ScreenID = $p0 AND Type = $p1 AND X = $p2 AND Y = $p3"
                                : "INSERT OR REPLACE INTO Coef VALUES($p0, $p1, $p2, $p3, $p4)";
            using (var tr = _conn.BeginTransaction())
            {
                try
                {
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            var data = new byte[n];
                            Array.Copy(coef, (y * width + x) * n, data, 0, n);
                            var cmd = Cmd(_conn, sql, screenID, (int)coefType, startX + x, startY + y, data);
                            cmd.Transaction = tr;
                            if (cmd.ExecuteNonQuery() != 1)
                                return false;
                        }
                    tr.Commit();
                    return true;
                }
                catch (SqliteException ex)
                {
                    return Fail(where, ex);
                }
            }
        }

        public bool WriteCoefs(string screenID, int startX, int startY, int width, int height, byte[] coef, CoefType coefType)
        {
            return Store("WriteCoefs", false, screenID, startX, startY, width, height, coef, coefType);
        }

        public bool UpdateCoefsToDB(string screenID, int startX, int startY, int width, int height, byte[] coef, CoefType coefType)
        {
            return Store("UpdateCoefsToDB", true, screenID, startX, startY, width, height, coef, coefType);
        }

        public bool UpdateCoefsToDBSelf(string screenID, int startX, int startY, int width, int height, byte[] coef)
        {
            return Store("UpdateCoefsToDBSelf", true, screenID, startX, startY, width, height, coef, CoefType.Self);
        }

        /// <summary>灰度层及每层与上一层（第一层与 0）的间隔</summary>
        public bool GetLayerInterval(string screenID, out int[] grayScaleList, out byte[] grayIntervalList, out int[] graySelfScaleList, out byte[] graySelfIntervalList, out int colorMode)
        {
            grayScaleList = graySelfScaleList = null;
            grayIntervalList = graySelfIntervalList = null;
            colorMode = 0;
            var row = ReadScreen(screenID);
            if (row == null)
                return false;
            colorMode = Convert.ToInt32(row[3]);
            grayScaleList = Layers(row[4]);
            graySelfScaleList = Layers(row[5]);
            grayIntervalList = Intervals(grayScaleList);
            graySelfIntervalList = Intervals(graySelfScaleList);
            return true;
        }

        static byte[] Intervals(int[] layers)
        {
            return layers.Select((v, i) => (byte)(v - (i == 0 ? 0 : layers[i - 1]))).ToArray();
        }
    }
}
