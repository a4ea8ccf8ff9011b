/*
 * Compares dotted four-part version strings and sorts firmware file names by the version in their
 * last underscore segment. CompareVersion returns whichever argument wins. SortVersion does this
 * for plain names and SortVersionCloud for UpgradeFileInfo entries: each bubble-sorts the given
 * list in place, lowest first, and returns that same list.
 */
using MultiProgramUpdating.Model;
using System;
using System.Collections.Generic;

namespace MultiProgramUpdating.Common
{
    public class CommonFunction
    {
        /// <summary>
        /// 比较两个版本大小
        /// </summary>
        /// <param name="version1">版本1</param>
        /// <param name="version2">版本2</param>
        /// <returns>返回较大值</returns>
        public string CompareVersion(string version1, string version2)
        {
            // Parts go through int.Parse. A non-numeric part throws FormatException, and when
            // major and minor tie, fewer than four parts throws IndexOutOfRangeException. Neither
            // exception is caught here.
            var versions1 = version1.Split('.');
            var versions2 = version2.Split('.');
            int major1 = int.Parse(versions1[0]);//主版本号才是10.0.x.x，另外两个都是次版本号，代表各分支发展状况。
            int major2 = int.Parse(versions2[0]);
            if (major1 != major2)
            {
                return major1 > major2 ? version1 : version2;
            }

            int minor1 = int.Parse(versions1[1]);//各分支版本号2025.3.x.x和2025.2.x.x
            int minor2 = int.Parse(versions2[1]);
            if (minor1 != minor2)
            {
                return minor1 > minor2 ? version1 : version2;
            }
            else
            {
                //6432是2025.3.2.0，套牌没有build号，其他型号是2025.3.2.x
                //扫描芯片是10.x.x.x，6432的主版本号也是10.0.x.x；区分下扫描芯片，用build==0进行过滤
                bool IsZeroBuild1 = int.Parse(versions1[3]) == 0;
                bool IsZeroBuild2 = int.Parse(versions2[3]) == 0;
                if (IsZeroBuild1 || IsZeroBuild2)
                {
                    if (IsZeroBuild1 && !IsZeroBuild2)
                        return version1;
                    else if (!IsZeroBuild1 && IsZeroBuild2)
                        return version2;
                    else
                        return int.Parse(versions1[2]) > int.Parse(versions2[2]) ? version1 : version2;

                }
                else
                {
                    // When both builds are nonzero, the third part is compared and then the
                    // fourth. Equal versions return version2.
                    int b1 = int.Parse(versions1[2]);
                    int b2 = int.Parse(versions2[2]);
                    if (b1 != b2)
                        return b1 > b2 ? version1 : version2;
                    else
                        return int.Parse(versions1[3]) > int.Parse(versions2[3]) ? version1 : version2;
                }
            }
        }

        /// <summary>
        /// 升级文件排序
        /// </summary>
        /// <param name="matchFile">从本地固件库中匹配到的固件文件</param>
        /// <returns></returns>
        public List<string> SortVersion(List<string> matchFile)
        {
            // Each pass moves the highest remaining version to the end, so the caller's own list
            // ends lowest first.
            for (int i = 0; i < matchFile.Count - 1; i++)
            {
                for (int j = 0; j < matchFile.Count - 1 - i; j++)
                {
                    // The version is taken from the last '_' segment, e.g. "64_NV_V1.6.24.0.upk"
                    // gives " 1.6.24.0.upk"; ".upk" is a fifth part, which is never read.
                    var file1 = matchFile[j].Split('_');
                    var file2 = matchFile[j + 1].Split('_');
                    //去掉文件名里的V
                    var version1 = file1[file1.Length - 1].Replace('V', ' ');
                    var version2 = file2[file2.Length - 1].Replace('V', ' ');
                    var rs = CompareVersion(version1, version2);
                    // Equal versions also swap, because rs then equals version1 by value; this
                    // only reorders ties.
                    if (rs == version1)
                    {
                        // 如果前一个版本号较大，则交换两个值
                        var temp = matchFile[j];
                        matchFile[j] = matchFile[j + 1];
                        matchFile[j + 1] = temp;
                    }
                }
            }
            return matchFile;
        }

        /// <summary>
        /// 升级文件排序(多版本功能使用)
        /// </summary>
        /// <param name="matchFile">从本地固件库中匹配到的固件文件</param>
        /// <returns></returns>
        public List<UpgradeFileInfo> SortVersionCloud(List<UpgradeFileInfo> matchFile)
        {
            // Same sort as SortVersion, but keyed on each entry's FileName.
            for (int i = 0; i < matchFile.Count - 1; i++)
            {
                for (int j = 0; j < matchFile.Count - 1 - i; j++)
                {
                    var file1 = matchFile[j].FileName.Split('_');
                    var file2 = matchFile[j + 1].FileName.Split('_');
                    var version1 = file1[file1.Length - 1].Replace('V', ' ');
                    var version2 = file2[file2.Length - 1].Replace('V', ' ');
                    var rs = CompareVersion(version1, version2);
                    if (rs == version1)
                    {
                        // 如果前一个版本号较大，则交换两个值
                        var temp = matchFile[j];
                        matchFile[j] = matchFile[j + 1];
                        matchFile[j + 1] = temp;
                    }
                }
            }
            return matchFile;
        }
    }
}
