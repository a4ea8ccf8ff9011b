/*
 * Reads a scan board's register blocks through the server proxy and decodes them into a
 * ScanBoardProperty. The constructor builds an ordered list of RegisterFormatInfo entries.
 * ReadFormatPainterData walks that list and caches each reply in the entry's Data. It uses the
 * early blocks at 0x02000000 and 0x02000200 to size variable-length blocks and to skip ones that
 * do not apply. GetScanBoardPropertyByData must run afterwards to decode those bytes, make further
 * direct reads and report a ReadResult. GetBinListData, UpdatePointTable and
 * UpdateIrRegularDataGroupOutputInfo work on the same list instance, so their edits reach the
 * other methods.
 */
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipCommonData;
using Nova.LCT.GigabitSystem.ChipDataClass.ChipInterface;
using Nova.LCT.GigabitSystem.ChipMaker;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.LS9918Caculater;
using Nova.LCT.GigabitSystem.LS9960Caculater;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using ScanBoardFormatPainter.Mode;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanBoardFormatPainter
{
    /// <summary>
    /// Each list entry holds both the read plan (address, length, timeouts) and the bytes last
    /// read; with the _isSendXML flag, this is all the state kept between calls. Reusing an
    /// instance for another board overwrites the cached Data entry by entry, while mutated Lengths
    /// and TBS addresses carry over from the earlier read.
    /// </summary>
    public class FormatPainter
    {
        /// <summary>
        /// 是否支持TBS灰度表
        /// </summary>
        private readonly bool _isSupportTBSGamma = false;

        /// <summary>
        /// 寄存器地址集合
        /// </summary>
        private List<RegisterFormatInfo> _registerAddrs = new List<RegisterFormatInfo>();

        /// <summary>
        /// The TBS flag only gates the final copy of the custom gamma table in
        /// GetScanBoardPropertyByData; the register list is built here once, and every later call
        /// works on these same entries.
        /// </summary>
        public FormatPainter(bool isSupportTBS)
        {
            _isSupportTBSGamma = isSupportTBS;
            InitRegisterAddr();
        }

        /// <summary>
        /// 寄存器地址
        /// </summary>
        private void InitRegisterAddr()
        {
            // Clearing first makes a repeated call rebuild the list instead of appending
            // duplicates, which List.Find would shadow because it returns the first match.
            _registerAddrs.Clear();

            // List order is the read order in ReadFormatPainterData. This block is read first.
            // Then comes 0x02000200, kept as configTwo, ahead of 0x02000800, which tests
            // configTwo. Then comes 0x02000000, kept as configOne, ahead of the variable-length
            // blocks sized from it. Reordering these entries would leave those buffers null when
            // they are indexed.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x02000400u,
                Length = 512
            });

            // Source of configTwo; once AdditionalRegisterAddr removes this entry, the 0x02000200
            // lookups in GetScanBoardPropertyByData no longer find it.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x02000200u,
                Length = 512
            });
            // Fetched only when bit 4 of configTwo[49] is set; the same bit later decides whether
            // GetScanBoardPropertyByData copies these 1024 bytes into AutobyteFrequency21.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x02000800u,
                Length = 1024
            });

            // Source of configOne; GetScanBoardPropertyByData needs at least 512 bytes here and
            // returns ReadFailed otherwise.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x02000000u,
                Length = 512
            });

            // Length 0 is only a placeholder: VariableLength makes the read pass replace it with
            // (configOne[29] | configOne[30] << 8) * 2 through CalculateLenth before the read.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03000000u,
                Length = 0,
                VariableLength = true
            });

            // The 68 bytes are split by GetScanBoardPropertyByData into a 4-byte header (byte 0
            // equal to 5 enables swapping) and 64 bytes copied into MonitorGroupSwapInfo.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03000780u,
                Length = 68
            });

            // Fetched only when configOne[130] is 0 or 2. That is the reverse of the rule for the
            // blocks starting with 0x37, except at 255, where both are skipped.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03000800u,
                Length = 6144
            });

            // Parsed into a new FlashPTopology before the 0x03005000 block is layered onto that
            // same object.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03002000u,
                Length = 4096
            });

            // Variable length without its own formula: CalculateLenth returns a fixed 4096 for
            // this address.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03004000u,
                Length = 0,
                VariableLength = true
            });

            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x03005000u,
                Length = 2048
            });
            // The point-table block. The read pass only computes its Length, and only when bit 0
            // of configOne[33] is set; it never fetches it. Its bytes come from the fallback read
            // in GetScanBoardPropertyByData or from UpdatePointTable, and that fallback reuses
            // this TimeoutMultiple of 90.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x04000000u,
                Length = 0,
                VariableLength = true,
                TimeoutMultiple = 90
            });
            // Holds three consecutive 512-byte gamma tables (red, green, blue) at offsets 0, 512
            // and 1024; the last 512 bytes are not copied by the decoder.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x05000000u,
                Length = 2048
            });
            // Stored whole as OEData by reference.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x06000000u,
                Length = 512
            });
            // Needs 512 bytes for the low-gray parameters and module version; a shorter block only
            // yields SoftSpaceWarning.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x06000200u,
                Length = 512
            });

            // Supplies the blank-optimisation byte and, for LS9960 boards, the PM data copied in
            // GetScanBoardPropertyByData.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x0E000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x0F000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x10000000u,
                Length = 1024
            });
            // This block and 0x11000000 may come back null without failing the read pass, because
            // the ILSChipParamRegistor branch fetches both again at 2048 bytes.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x13000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x11000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x1A000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x1B000400u,
                Length = 1024
            });

            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x1B000000u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x1C000000u,
                Length = 1024
            });
            // Skipped by the read pass; its Data is filled only through
            // UpdateIrRegularDataGroupOutputInfo and consumed for 64-data-group boards.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x28000000u,
                Length = 256
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x26000000u,
                Length = 256
            });
            // The address and 12288-byte length are starting values. Being VariableLength, its
            // Length is first set to CalculateLenth's default of 4096. TBSGammaCalculateLenth may
            // then overwrite the address, length and TimeoutMultiple, so
            // GetScanBoardPropertyByData looks this entry up by VariableTypeInfo rather than by
            // address.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x33000000u,
                Length = 12288,
                VariableLength = true,
                VariableTypeInfo = VariableType.TBSCustomGamma
            });
            // The 8192 bytes are copied whole into Frequency21Param; TimeoutMultiple 30 scales the
            // read timeout for this larger block.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37000000u,
                Length = 8192,
                TimeoutMultiple = 30
            });
            // The blocks at 0x372... are read only under the configOne[130] rule and feed the chip
            // special-info RAM images. 0x37200000 supplies a 32-byte header. Several later blocks
            // hold a 128-byte latch image followed by a 256-byte decode image at offset 128.
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37200000u,
                Length = 512
            });

            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37200200u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37200680u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37200A80u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37200E80u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37201280u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37201680u,
                Length = 512
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37201B00u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37201F00u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37202300u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37202700u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37202B00u,
                Length = 512
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37202F80u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37203380u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37203780u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37203B80u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37203F80u,
                Length = 512
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37204400u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37204800u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37204C00u,
                Length = 1024
            });
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x37205000u,
                Length = 1024
            });
        }
        /// <summary>
        /// 增补寄存器地址
        /// </summary>
        private void AdditionalRegisterAddr()
        {
            // The reset entry's presence marks the change as already applied, so repeated calls
            // leave the list unchanged. Remove(Find(...)) does no harm when 0x02000200 is already
            // gone, because Find returns null and Remove(null) returns false. The appended entry
            // has a preset one-byte zero Data and SleepTime 2000, and it sits after every other
            // entry.
            if (_registerAddrs.Exists(a => a.ScanboardAddr == 0x01000012u)) return;
            //移除实时状态
            _registerAddrs.Remove(_registerAddrs.Find(a => a.ScanboardAddr == 0x02000200u));
            //增加软件复位
            _registerAddrs.Add(new RegisterFormatInfo()
            {
                ScanboardAddr = 0x01000012u,
                Length = 1,
                Data = new byte[1],
                SleepTime = 2000
            });
        }
        /// <summary>
        /// 根据收到的扫描板寄存器计算当前的数据包长度
        /// </summary>
        /// <param name="data">扫描板寄存器</param>
        /// <param name="addr">需要计算的扫描板寄存器</param>
        /// <returns></returns>
        private int CalculateLenth(byte[] data, uint addr)
        {
            // The default of 4096 is returned for a null buffer and for any address without a
            // case. For 0x03000000, data[29]=0x00 and data[30]=0x02 give 512, times 2 = 1024. For
            // 0x04000000, data[34]=2, data[31..32]=64 and data[13]=3 give 2*64*3 = 384. That is
            // then times 4 = 1536 when bit 4 of data[251] is set, otherwise times 2 = 768.
            int length = 4096;
            if (data == null) return length;

            switch (addr)
            {
                case 0x03000000u:
                    length = (data[29] | data[30] << 8) * 2;
                    break;

                case 0x03004000u:
                    length = 4096;
                    break;
                case 0x04000000u:
                    if ((data[251] & 0x10) == 0x10)
                    {
                        length = data[34] * (data[31] | data[32] << 8) * data[13] * 4;
                    }
                    else
                    {
                        length = data[34] * (data[31] | data[32] << 8) * data[13] * 2;
                    }
                    break;
            }
            return length;
        }

        /// <summary>
        /// 计算TBS灰度表的长度
        /// </summary>
        /// <param name="data">灰度表数据</param>
        /// <param name="item"></param>
        private void TBSGammaCalculateLenth(byte[] data, RegisterFormatInfo item)
        {
            // The passed list entry is mutated in place, so the chosen address and length persist
            // into later passes; a video mode other than RgbData or BT656 leaves the entry as it
            // was.
            if (data == null) return;

            // The low nibble of byte 263 is cast to the video mode and the high nibble to the
            // gamma state; for example 0x12 gives raw mode value 2 and state value 1.
            VideoSourceMode videoMode = (VideoSourceMode)(data[263] & 0x0f);
            GammaState gammaState = (GammaState)(data[263] >> 4);
            bool isDoubleColorGray = false;
            // The double-colour test on the low nibble of byte 412 applies only when bits 4-6 of
            // that byte differ from Zero_Light; otherwise isDoubleColorGray stays false.
            if ((byte)((data[412] & 0x70) >> 4) != (byte)LightColorMode.Zero_Light)
            {
                isDoubleColorGray = (data[412] & 0x0F) == (byte)ColorType.DoubleColor_Color;
            }
            if (videoMode == VideoSourceMode.RgbData)
            {
                // RGB input always uses 3072 bytes (768 * 4), and only the address depends on the
                // double-colour flag. TimeoutMultiple is not touched here, so a 30 set by an
                // earlier BT656 pass stays on the entry.
                if (isDoubleColorGray)
                {
                    item.ScanboardAddr = 0x33500000u;
                    item.Length = 768 * 4;
                }
                else
                {
                    item.ScanboardAddr = 0x33000000u;
                    item.Length = 768 * 4;
                }
            }
            else if (videoMode == VideoSourceMode.BT656)
            {
                // With BT656 every branch reads 12288 bytes with TimeoutMultiple 30. The
                // double-colour flag matters only when gamma is disabled; otherwise 0x33200000 is
                // used.
                if (gammaState == GammaState.Gamma_Disable)
                {
                    if (isDoubleColorGray)
                    {
                        item.ScanboardAddr = 0x33600000u;
                        item.Length = 6144 * 2;
                        item.TimeoutMultiple = 30;
                    }
                    else
                    {
                        item.ScanboardAddr = 0x33100000u;
                        item.Length = 6144 * 2;
                        item.TimeoutMultiple = 30;
                    }
                }
                else
                {
                    item.ScanboardAddr = 0x33200000u;
                    item.Length = 6144 * 2;
                    item.TimeoutMultiple = 30;
                }
            }
        }

        /// <summary>
        /// 若数组全为0，则以参考数组的副本替换
        /// </summary>
        /// <param name="arrayOne"></param>
        /// <param name="array"></param>
        private void AllZero(byte[] arrayOne, ref byte[] array)
        {
            // Array.TrueForAll is true for an empty array, so an empty target is replaced as well.
            // The replacement is a new array filled by Array.Copy, so later edits to it do not
            // touch arrayOne, which must be non-null when this branch runs.
            if (Array.TrueForAll(array, x => x == 0))
            {
                array = new byte[arrayOne.Length];
                Array.Copy(arrayOne, array, arrayOne.Length);
            }
        }

        /// <summary>
        /// 获取箱体信息
        /// </summary>
        /// <param name="databyte"></param>
        /// <returns></returns>
        private CabinetInfomation GetCabinetInfo(byte[] databyte)
        {
            // Anything other than exactly 16 bytes yields a default CabinetInfomation. Bytes 0-9
            // hold five two-byte values decoded by RestoreByteArray. The pixel sizes are
            // big-endian: bytes 10-11 = 0x01, 0x40 give PixelWidth 320.
            var cabinet = new CabinetInfomation();
            if (null != databyte && databyte.Length == 16)
            {
                cabinet.Weight = RestoreByteArray(databyte, 0);
                cabinet.Power = RestoreByteArray(databyte, 2);
                cabinet.Voltage = RestoreByteArray(databyte, 4);
                cabinet.Width = RestoreByteArray(databyte, 6);
                cabinet.Height = RestoreByteArray(databyte, 8);
                cabinet.PixelWidth = databyte[10] << 8 | databyte[11];
                cabinet.PixelHeight = databyte[12] << 8 | databyte[13];
            }
            return cabinet;
        }

        /// <summary>
        /// Runs the LS9918 or LS9960 calculator on a clone of the board's chip data, then copies
        /// the result back into the existing object, so references to scanBd's data object stay
        /// valid. Other chip types do nothing. An exception before CopyTo leaves the board data
        /// untouched because only the clone was changed; it is logged and swallowed.
        /// </summary>
        private void SaveLS99XXChipConfig(ScanBoardProperty scanBd)
        {
            if (null == scanBd) return;
            try
            {
                if (scanBd.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9918)
                {
                    var ls9918Calculater = new LS9918SpecialParamterCaculate();
                    ls9918Calculater.ls9918Data = (LS9918Data)scanBd.LS9918Data.Clone();
                    ls9918Calculater.ReadParamaters(false);
                    ls9918Calculater.ls9918Data.CopyTo(scanBd.LS9918Data);
                }
                else if (scanBd.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9960)
                {
                    var ls9960Calculater = new LS9960SpecialParamterCaculate();
                    ls9960Calculater.LS9960Data = (LS9960Data)scanBd.LS9960Data.Clone();
                    ls9960Calculater.ReadParamaters(false);
                    ls9960Calculater.LS9960Data.CopyTo(scanBd.LS9960Data);
                }
            }
            catch
            {
                SystemLogCtrl.Error("SaveLS99XXChipConfig出现异常");
            }
        }

        /// <summary>
        /// Chips implementing ISpecialGroupRegistor parse the bytes first; the raw buffer is then
        /// stored in RegGoups for every chip type, so ChipPropey must be non-null.
        /// </summary>
        private void SetSpecialRegistor(ScanBoardProperty scanProp, byte[] data)
        {
            if (scanProp.ChipPropey is ISpecialGroupRegistor)
            {
                (scanProp.ChipPropey as ISpecialGroupRegistor).FromSpecialGroupBytes(data);
            }
            scanProp.ChipPropey.RegGoups = data;
        }

        /// <summary>
        /// Returns LoadIrCabinetError in two cases: the cabinet bytes fail to load for an irregular
        /// board in None mode, or the loaded cabinet or its module list is null. Otherwise it
        /// returns Success. GetScanBoardPropertyByData uses a non-Success result to trigger a
        /// direct read of the 0x04000000 point table. The parsed cabinet is assigned even on error.
        /// </summary>
        private ReadResult SetIrCabinet(ScanBoardProperty scanProp, RegisterFormatInfo registerItem, ReadResult res)
        {
            ReadResult result = ReadResult.Success;
            // The out parameter assigns temp whatever the return value, so the following branches
            // can still inspect it after a failed load.
            if (!CustomTransform.LoadIrCabinetPropFromData(registerItem.Data,
                    out IrRegularCabinetProperty temp) && scanProp.IsIrRegular &&
                scanProp.CommonIrCabinetMode == CommonIrCabinetType.None)
            {
                result = ReadResult.LoadIrCabinetError;
                res = result;
            }
            else if (temp?.ModuleListInCabinet == null)
            {
                result = ReadResult.LoadIrCabinetError;
                res = result;
            }
            else
            {
                // Module chip types and all-zero point tables are normalised only on this path;
                // the error paths keep temp exactly as loaded.
                LoadIrCabinet(scanProp, temp);
            }

            scanProp.IrCabinetProp = temp;
            scanProp.ScanSequenceAdjustEn = false;
            // Sequence adjustment is enabled only when a first module with a ModuleProperty
            // exists; that module's NewScanABCDCode then replaces the board's own.
            if (scanProp.IrCabinetProp != null && scanProp.IrCabinetProp.ModuleListInCabinet != null &&
                scanProp.IrCabinetProp.ModuleListInCabinet.Count > 0 &&
                scanProp.IrCabinetProp.ModuleListInCabinet[0].ModuleProperty != null)
            {
                scanProp.ScanSequenceAdjustEn = true;
                scanProp.StandardLedModuleProp.NewScanABCDCode = scanProp.IrCabinetProp.ModuleListInCabinet[0]
                    .ModuleProperty.NewScanABCDCode;
                // When the board is ICN2065 but the first module says otherwise, every module is
                // switched to ICN2065; each ModuleProperty must be non-null for this loop.
                if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_ICN2065 &&
                    scanProp.IrCabinetProp.ModuleListInCabinet[0].ModuleProperty.DriverChipType !=
                    ChipType.Chip_ICN2065)
                {
                    for (int j = 0; j < scanProp.IrCabinetProp.ModuleListInCabinet.Count; j++)
                    {
                        scanProp.IrCabinetProp.ModuleListInCabinet[j].ModuleProperty.DriverChipType =
                            ChipType.Chip_ICN2065;
                    }
                }
            }

            // Non-irregular boards and the RGMII or BT1120 modes drop the cabinet here, but the
            // scan-sequence flag and ABCD code set above remain.
            if (!scanProp.IsIrRegular || scanProp.CommonIrCabinetMode == CommonIrCabinetType.RGMII
                || scanProp.CommonIrCabinetMode == CommonIrCabinetType.BT1120)
            {
                scanProp.IrCabinetProp = null;
            }

            return result;
        }

        /// <summary>
        /// Every module gets the ChipType that ChipTypeHelper.Parse returns for the board chip's
        /// code string. The first module equals itself and is then skipped. Any other module whose
        /// table differs from the first and is all zero gets a copy of the first module's table,
        /// stored directly through the ref argument. SequenceEqual needs both tables non-null.
        /// </summary>
        private void LoadIrCabinet(ScanBoardProperty scanProp, IrRegularCabinetProperty irCabinet)
        {
            foreach (var item in irCabinet.ModuleListInCabinet)
            {
                item.ModuleProperty.DriverChipType =
                    ChipTypeHelper.Parse(scanProp.StandardLedModuleProp.DriverChipType.ChipCode.ToString());
                if (item.ModuleProperty.PointTableData.SequenceEqual(irCabinet.ModuleListInCabinet[0].ModuleProperty
                        .PointTableData))
                    continue;
                AllZero(irCabinet.ModuleListInCabinet[0].ModuleProperty.PointTableData,
                    ref item.ModuleProperty.PointTableData);
            }
        }

        /// <summary>
        /// 还原浮点数
        /// </summary>
        /// <param name="array"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private float RestoreByteArray(byte[] array, int offset)
        {
            // The first byte is the integer part. The second byte is written in decimal, padded to
            // two digits, and only its first two digits become hundredths. So [12, 5] gives "05"
            // and 12.05, [12, 50] gives 12.5, and [12, 123] gives "12" and 12.12. offset + 1 must
            // lie inside the array.
            float head = (float.Parse(array[offset].ToString()));
            int end = array[offset + 1];
            return head + Convert.ToSingle(end.ToString().PadLeft(2, '0').Substring(0, 2)) / 100;
        }

        /// <summary>
        /// 检查通道的有效性
        /// </summary>
        /// <param name="ChannelEnableData"></param>
        /// <param name="ChannelNumber"></param>
        /// <returns></returns>
        private bool GetChannelEnable(byte[] ChannelEnableData, out int ChannelNumber)
        {
            // BitConverter reads bytes 0-1 in host byte order, so the array needs at least 2
            // bytes. A value of 20504 gives quotient 1 (enabled) and remainder 24 channels. A
            // value of 40984 gives quotient 2 and returns false. Values below 20480 also return
            // false, with the raw value as ChannelNumber.
            ushort PingDaoRel = BitConverter.ToUInt16(ChannelEnableData, 0);
            ChannelNumber = PingDaoRel % 20480;
            return PingDaoRel / 20480 == 1;
        }

        /// <summary>
        /// 更新寄存器列表中的数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="data"></param>
        private void UpdataData(uint address, byte[] data)
        {
            // Length follows the new buffer, so the list, and anything obtained through
            // GetBinListData, reflects its real size. data must not be null, and addresses missing
            // from the list are ignored silently.
            RegisterFormatInfo temp = _registerAddrs.Find(p => p.ScanboardAddr == address);
            if (temp != null)
            {
                temp.Data = data;
                temp.Length = data.Length;
            }
        }

        /// <summary>
        /// 从扫描板中读取数据
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="scanPos"></param>
        /// <returns></returns>
        public bool ReadFormatPainterData(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanPos)
        {
            // Resetting _isSendXML here ties the flag to one read-and-decode sequence, since only
            // GetScanBoardPropertyByData sets it again. configOne and configTwo start null and are
            // filled as their blocks come up in list order.
            _isSendXML = false;
            bool bRet = true;
            byte[] configOne = null;
            byte[] configTwo = null;
            // The pass stops at the first null reply, apart from 0x11000000 and 0x13000000, and
            // returns false. Blocks already read keep their new Data, and later blocks keep
            // whatever Data they held before.
            for (int i = 0; i < _registerAddrs?.Count; i++)
            {
                //计算动态长度寄存器的长度
                if (_registerAddrs[i].VariableLength)
                {
                    // Both 0x04000000 branches continue, so the point-table block is never fetched
                    // here; when bit 0 of configOne[33] is set, only its Length is computed for
                    // the later direct read.
                    if (_registerAddrs[i].ScanboardAddr == 0x04000000u && (configOne[33] & 0x01) == 0) continue;
                    if (_registerAddrs[i].ScanboardAddr == 0x04000000u && (configOne[33] & 0x01) == 0x01)
                    {
                        _registerAddrs[i].Length = CalculateLenth(configOne, _registerAddrs[i].ScanboardAddr);
                        continue;
                    }
                    // Other variable-length entries take their Length from CalculateLenth, which
                    // yields 4096 for addresses without a case, including the TBS gamma entry.
                    _registerAddrs[i].Length = CalculateLenth(configOne, _registerAddrs[i].ScanboardAddr);
                }
                //如果不是低灰同步输出功能，则不读取该寄存器块
                if (_registerAddrs[i].ScanboardAddr == 0x02000800u && (((configTwo[49] >> 4) & 0x1) != 0x1))
                {
                    continue;
                }
                // 0x03000800 is read only when configOne[130] is 0 or 2.
                if (_registerAddrs[i].ScanboardAddr == 0x03000800u && (configOne[130] != 0 && !(configOne[130] == 2)))
                {
                    continue;
                }
                // Entries whose hex form starts with "37" (0x37000000 to 0x37205000) are skipped
                // when configOne[130] is 0, 2 or 255. For example, a value of 1 reads them and
                // skips 0x03000800, while 2 reads 0x03000800 and skips these.
                if (_registerAddrs[i].ScanboardAddr.ToString("X").StartsWith("37")
                    && (!(configOne[130] != 0 && configOne[130] != 2) || configOne[130] == 255))
                {
                    continue;
                }

                // The TBS gamma entry is read only when bit 4 of configTwo[40] is set and
                // configOne[0] is 0xFF or 0xFE; its address and length are then chosen from
                // configOne before the read.
                if (_registerAddrs[i].VariableTypeInfo == VariableType.TBSCustomGamma)
                {
                    if ((((configTwo[40] >> 4) & 0x1) == 1) && (configOne[0] == 0xFF || configOne[0] == 0xFE))
                    {
                        TBSGammaCalculateLenth(configOne, _registerAddrs[i]);
                    }
                    else
                    {
                        continue;
                    }
                }

                // 0x28000000 is never fetched here; its bytes are supplied through
                // UpdateIrRegularDataGroupOutputInfo.
                if (_registerAddrs[i].ScanboardAddr == 0x28000000u)
                {
                    continue;
                }
                // Data is overwritten on each pass and may be null for the two tolerated blocks;
                // the length and timeouts come from the entry as prepared above.
                _registerAddrs[i].Data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos,
                    _registerAddrs[i].ScanboardAddr, "", _registerAddrs[i].Length, _registerAddrs[i].Timeout,
                    _registerAddrs[i].TimeoutMultiple);
                // Null is tolerated only for 0x11000000 and 0x13000000, which the
                // ILSChipParamRegistor branch of GetScanBoardPropertyByData fetches again
                // directly.
                if (_registerAddrs[i].Data == null &&
                    _registerAddrs[i].ScanboardAddr != 0x11000000u &&
                    _registerAddrs[i].ScanboardAddr != 0x13000000u)
                {
                    bRet = false;
                    break;
                }

                // Capturing the buffers right after their read makes them available to every later
                // entry in the same pass, which is why the config blocks must stay near the front
                // of the list.
                if (_registerAddrs[i].ScanboardAddr == 0x02000000u)
                {
                    configOne = _registerAddrs[i].Data;
                }
                if (_registerAddrs[i].ScanboardAddr == 0x02000200u)
                {
                    configTwo = _registerAddrs[i].Data;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Decodes the cached blocks, so ReadFormatPainterData must have filled them first. Missing
        /// 0x02000000 data, a failed FromArray or an unsupported IC return false at once. Later
        /// problems only set res and continue, so a true return can still carry a warning or
        /// ParmError, with res holding the last value assigned. Several sections read extra
        /// registers directly with timeout 1000 and multiple 5.
        /// </summary>
        public bool GetScanBoardPropertyByData(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanPos, out ScanBoardProperty scanProp, out ReadResult res)
        {
            scanProp = new ScanBoardProperty();
            res = ReadResult.Success;
            try
            {
                RegisterFormatInfo RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000000u);
                if (!(RFI_Temp != null && RFI_Temp.Data != null) || RFI_Temp.Data.Length < 512)
                {
                    res = ReadResult.ReadFailed;
                    return false;
                }
                if (!scanProp.FromArray(RFI_Temp.Data))
                {
                    res = ReadResult.FromArrayWarning;
                    return false;
                }

                if (!scanProp.IsSupportIC)
                {
                    res = ReadResult.NotSupportIC;
                    return false;
                }
                // New-module chip properties and new-type decode properties parse the same
                // 0x02000000 bytes again; scanProp is passed by ref so these parsers can update or
                // replace it.
                if (scanProp.ChipPropey != null && scanProp.ChipPropey.IsUseNewModule)
                {
                    scanProp.ChipPropey.FromArray(RFI_Temp.Data, ref scanProp);
                }
                if (scanProp.DecodeChipParamExtendProp != null && scanProp.DecodeChipParamExtendProp.IsNewDecodeType)
                {
                    scanProp.DecodeChipParamExtendProp.FromArray(RFI_Temp.Data, ref scanProp);
                }
                // A short or missing 0x06000200 block only sets SoftSpaceWarning; the low-gray
                // parameters and module version are then left at their defaults.
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x06000200u);
                if (!(RFI_Temp != null && RFI_Temp.Data != null) || RFI_Temp.Data.Length < 512)
                {
                    res = ReadResult.SoftSpaceWarning;
                }
                else
                {
                    var lowGrayParams = new LCT.Global.Global.GammaLowParams();
                    lowGrayParams.FromArray(RFI_Temp.Data);
                    scanProp.LowGrayXbitClose = lowGrayParams.LowGrayXbitClose;
                    scanProp.LowGrayXbitOpen = lowGrayParams.LowGrayXbitOpen;
                    scanProp.LowPayXbitClose = lowGrayParams.LowPayXbitClose;
                    scanProp.LowPayXbitOpen = lowGrayParams.LowPayXbitOpen;

                    // Byte 187 carries a tag in its high nibble and the main version in its low
                    // nibble. For 0x53, MainVersion becomes 3, with bytes 188 and 189 giving
                    // BVersion and CVersion. Any other high nibble leaves the versions unchanged.
                    if ((RFI_Temp.Data[187] >> 4) == 5)
                    {
                        scanProp.StandardLedModuleProp.MainVersion = (byte)(RFI_Temp.Data[187] & 0x0F);
                        scanProp.StandardLedModuleProp.BVersion = RFI_Temp.Data[188];
                        scanProp.StandardLedModuleProp.CVersion = RFI_Temp.Data[189];
                    }
                }

                // When this block is short or missing, res becomes ParmError. None of the
                // chip-specific branches below then run, including GW6808 and the special-register
                // and PM reads.
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x1B000000u);
                if (!(RFI_Temp != null && RFI_Temp.Data != null) || RFI_Temp.Data.Length < 1024)
                {
                    res = ReadResult.ParmError;
                }
                else if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_ICND2200)
                {
                    // Only the first 130 bytes are copied into the ICND2200 register list, which
                    // must already be allocated with at least that size.
                    Array.Copy(RFI_Temp.Data, 0, ((Chip2200ExtendProperty)scanProp.ChipPropey).RegisterList, 0, 130);
                }
                else if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_MBI5359)
                {
                    // The MBI5359 config parses the first 54 bytes and then writes its results
                    // back into both scanProp and its chip property through CopyTo.
                    var registorConfig = new ChipMBI5359RegistorConfig(scanProp.ChipPropey as Chip5359RGBExtendProperty, scanProp);
                    byte[] registorData = new byte[54];
                    Array.Copy(RFI_Temp.Data, 0, registorData, 0, 54);
                    registorConfig.FromBytes(registorData);
                    registorConfig.ScanBdPrpperty.CopyTo(scanProp);
                    registorConfig.ExtendProperty.CopyTo(scanProp.ChipPropey);
                }
                else if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_GW6808)
                {
                    // GW6808 uses the 0x0F000000 block instead: bytes 0-31 become ConfigValue1 to
                    // ConfigValue32 in order, and ConfigArray holds a reference to the whole
                    // cached block.
                    RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x0F000000u);
                    if (RFI_Temp == null || RFI_Temp.Data.Length < 32)
                    {
                        res = ReadResult.ParmError;
                    }
                    else if (scanProp != null && scanProp.ChipPropey is ChipGW6808ExtendProperty)
                    {
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue1 = RFI_Temp.Data[0];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue2 = RFI_Temp.Data[1];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue3 = RFI_Temp.Data[2];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue4 = RFI_Temp.Data[3];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue5 = RFI_Temp.Data[4];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue6 = RFI_Temp.Data[5];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue7 = RFI_Temp.Data[6];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue8 = RFI_Temp.Data[7];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue9 = RFI_Temp.Data[8];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue10 = RFI_Temp.Data[9];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue11 = RFI_Temp.Data[10];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue12 = RFI_Temp.Data[11];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue13 = RFI_Temp.Data[12];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue14 = RFI_Temp.Data[13];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue15 = RFI_Temp.Data[14];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue16 = RFI_Temp.Data[15];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue17 = RFI_Temp.Data[16];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue18 = RFI_Temp.Data[17];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue19 = RFI_Temp.Data[18];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue20 = RFI_Temp.Data[19];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue21 = RFI_Temp.Data[20];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue22 = RFI_Temp.Data[21];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue23 = RFI_Temp.Data[22];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue24 = RFI_Temp.Data[23];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue25 = RFI_Temp.Data[24];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue26 = RFI_Temp.Data[25];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue27 = RFI_Temp.Data[26];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue28 = RFI_Temp.Data[27];

                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue29 = RFI_Temp.Data[28];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue30 = RFI_Temp.Data[29];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue31 = RFI_Temp.Data[30];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigValue32 = RFI_Temp.Data[31];
                        (scanProp.ChipPropey as ChipGW6808ExtendProperty).ConfigArray = RFI_Temp.Data;
                    }
                }
                else if (scanProp.ChipPropey is ISpecialGroupRegistor)
                {
                    // The length comes from the chip property, except for MBI5850, whose size
                    // grows with the IC count: 16 ICs give 48 + 64 + 4 = 116 bytes.
                    int length = (scanProp.ChipPropey as ISpecialGroupRegistor).SpecialDataLen;
                    if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_MBI5850) //此芯片寄存器组的数量依漏电校正关联
                    {
                        length = 48 + (scanProp.ICNumber * 4) + 4;
                    }
                    uint addr = (scanProp.ChipPropey as ISpecialGroupRegistor).SpecialRegisterAddr;
                    // A null reply sets ParmError; the bytes go only into the chip property, not
                    // into the register list.
                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, addr, "", length, 1000, 5);
                    if (data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        SetSpecialRegistor(scanProp, data);
                    }
                }
                else if (scanProp.ChipPropey is ILSChipParamRegistor)
                {
                    // Failed reads in this branch set _isSendXML rather than res, so they surface
                    // through GetIsSendXML and not through the result. Successful reads replace
                    // the cached block with UpdataData, which also resets its Length.
                    int pmDataLen = (scanProp.ChipPropey as ILSChipParamRegistor).ReadPMDataLen;
                    uint addr = (scanProp.ChipPropey as ILSChipParamRegistor).ReadPMDataRegisterAddr;
                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, addr, "", pmDataLen, 1000, 5);
                    if (data == null)
                    {
                        _isSendXML = true; //传送XML
                    }
                    else
                    {
                        if (scanProp.ChipPropey is ILSChipParamRegistor lcc)
                        {
                            // The PM bytes are parsed with the module's decoder type and then
                            // applied back to scanProp by ref.
                            UpdataData(addr, data);
                            lcc.FromLSChipPMDataBytes(data, scanProp.StandardLedModuleProp.DecType);
                            lcc.RefreshScanBoardProperty(ref scanProp);
                        }
                    }
                    // 0x13000000, 0x11000000 and 0x0F000000 are read again here at 2048, 2048 and
                    // 4096 bytes. These are larger than their 1024-byte list entries, and each
                    // successful reply replaces the cached block.
                    data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, 0x13000000u, "", 2048, 1000, 5);
                    if (data == null)
                    {
                        _isSendXML = true; //传送XML
                    }
                    else
                    {
                        UpdataData(0x13000000u, data);
                    }
                    data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, 0x11000000u, "", 2048, 1000, 5);
                    if (data == null)
                    {
                        _isSendXML = true; //传送XML
                    }
                    else
                    {
                        UpdataData(0x11000000u, data);
                    }
                    data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, 0x0F000000u, "", 4096, 1000, 5);
                    if (data == null)
                    {
                        _isSendXML = true; //传送XML
                    }
                    else
                    {
                        UpdataData(0x0F000000u, data);
                    }
                }

                // Runs whenever the decode-chip property implements IDecodeChipSpecialRegistor,
                // independent of the driver-chip chain above.
                if (scanProp.DecodeChipParamExtendProp is IDecodeChipSpecialRegistor)
                {
                    int length = (scanProp.DecodeChipParamExtendProp as IDecodeChipSpecialRegistor).SpecialDataLen;
                    uint addr = (scanProp.DecodeChipParamExtendProp as IDecodeChipSpecialRegistor).SpecialRegisterAddr;
                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, addr, "", length, 1000, 5);
                    if (data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        (scanProp.DecodeChipParamExtendProp as IDecodeChipSpecialRegistor).FromDecodeChipSpecialGroupBytes(data);
                    }
                }

                // The point table needs TotalPointInTable * 2 bytes; 512 points need 1024 bytes. A
                // shorter block sets PointTableLenthError and leaves PointTableData untouched.
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x03000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    //校验点表的长度
                    if (RFI_Temp.Data.Length < scanProp.StandardLedModuleProp.TotalPointInTable * 2)
                    {
                        res = ReadResult.PointTableLenthError;
                    }
                    else
                    {
                        scanProp.StandardLedModuleProp.PointTableData = new byte[scanProp.StandardLedModuleProp.TotalPointInTable * 2];
                        Array.Copy(RFI_Temp.Data, 0, scanProp.StandardLedModuleProp.PointTableData, 0, scanProp.StandardLedModuleProp.PointTableData.Length);
                    }
                }
                // readResult tracks only the IR cabinet outcome, so the direct point-table read
                // below does not fire for ParmError set by earlier sections.
                ReadResult readResult = ReadResult.Success; ;
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x03004000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                    readResult = ReadResult.ParmError;
                }
                else
                {
                    readResult = SetIrCabinet(scanProp, RFI_Temp, res);
                }

                if (readResult != ReadResult.Success)
                {
                    // When the cabinet data is missing or invalid, the 0x04000000 point table is
                    // fetched directly with the Length, Timeout and TimeoutMultiple prepared by
                    // the read pass. Without a list entry it uses 0, 1000 and 90. A reply is
                    // cached with UpdataData.
                    RegisterFormatInfo pointTableInfo = _registerAddrs.Find(p => p.ScanboardAddr == 0x04000000u);
                    var length = 0;
                    var timeout = 1000;
                    var timeoutMultiple = 90;
                    if (pointTableInfo != null)
                    {
                        length = pointTableInfo.Length;
                        timeout = pointTableInfo.Timeout;
                        timeoutMultiple = pointTableInfo.TimeoutMultiple;
                    }

                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos,
                        0x04000000u, "", length, timeout,
                        timeoutMultiple);
                    if (data != null)
                    {
                        UpdataData(0x04000000u, data);
                    }
                    else
                    {
                        res = ReadResult.ParmError;
                    }
                }

                // A missing 0x1C000000 block sets ParmError even when the decoding below would be
                // skipped because SetIrCabinet already enabled sequence adjustment.
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x1C000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    //由当前寄存器值判断是否支持分辨率调整
                    if (!scanProp.ScanSequenceAdjustEn)
                    {
                        // ScanType bytes from offset 256 go into a 128-byte buffer, so ScanType
                        // must not exceed 128. An invalid first-point layout keeps the old ABCD
                        // code, copied into a MAX_SCAN_NEW buffer. Otherwise a new code is derived
                        // from the point list.
                        byte[] temp = new byte[128];
                        Array.Copy(RFI_Temp.Data, 256, temp, 0, scanProp.StandardLedModuleProp.ScanType);
                        if (!CommonCaculator.FirstPointPosInScanIsValid(temp, scanProp.StandardLedModuleProp.ScanType))
                        {
                            scanProp.ScanSequenceAdjustEn = false;
                            scanProp.StandardLedModuleProp.NewScanABCDCode = new byte[MaxValue.MAX_SCAN_NEW];
                            Array.Copy(scanProp.StandardLedModuleProp.ScanABCDCode, scanProp.StandardLedModuleProp.NewScanABCDCode, scanProp.StandardLedModuleProp.ScanABCDCode.Length);
                        }
                        else
                        {
                            scanProp.StandardLedModuleProp.NewScanABCDCode = CommonCaculator.GetNewScanABCDCodeFromPointList(scanProp.StandardLedModuleProp, temp);
                        }
                    }
                }
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x03002000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // The topology object is replaced by the one parsed from the block, so
                    // FlashWriteSpeed is saved beforehand and restored to keep the value the board
                    // property already had.
                    float old = scanProp.FlashPTopology.FlashWriteSpeed;
                    scanProp.FlashPTopology = FlashTopology.LightPlankFlashTopologyByteChangeValue(RFI_Temp.Data);
                    scanProp.FlashPTopology.FlashWriteSpeed = old;
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x03005000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // This second parse updates the topology assigned just above, so it must stay
                    // after the 0x03002000 step.
                    FlashTopology.FlashTopologyValuePrase1(RFI_Temp.Data, scanProp.FlashPTopology);
                }
                // Chips not listed keep level 0; the raw byte is divided by 4 in integer
                // arithmetic, so 0x0E (14) gives 3.
                byte blankOptimizationLevel = 0;
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x0E000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_ICN2038S || scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_SM16237)
                    {
                        blankOptimizationLevel = RFI_Temp.Data[28];
                    }
                    else if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_MY9862A
                     || scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_MY9868A
                     || scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_SM16207S
                     || scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_SM16227
                     || scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_ICN2038A)
                    {
                        blankOptimizationLevel = RFI_Temp.Data[20];
                    }
                    scanProp.BlankOptimizationLevel = (byte)(blankOptimizationLevel / 4);
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x05000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // The three gamma tables must already be allocated with at least 512 bytes
                    // each; bytes 1536-2047 of the block are not used.
                    Array.Copy(RFI_Temp.Data, 0, scanProp.RedGammaTable, 0, 512);
                    Array.Copy(RFI_Temp.Data, 512, scanProp.GreenGammaTable, 0, 512);
                    Array.Copy(RFI_Temp.Data, 1024, scanProp.BlueGammaTable, 0, 512);
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x06000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // OEData refers to the cached array itself, so later edits through either are
                    // visible in both.
                    scanProp.OEData = RFI_Temp.Data;
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000400u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // Byte 253 is taken whole, while WhiteBrightEx keeps the high nibble of byte
                    // 252 unshifted: 0x3A yields 0x30, i.e. 48.
                    scanProp.WhiteBright = RFI_Temp.Data[253];
                    scanProp.WhiteBrightEx = ((RFI_Temp.Data[252] & 0xF0));

                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // One 8-byte buffer is filled twice: bytes 157-164 go to SetGammaInfo and
                    // bytes 165-172 to SetCommCoefInfo.
                    byte[] temp = new byte[8];
                    Array.Copy(RFI_Temp.Data, 157, temp, 0, temp.Length);
                    scanProp.ScanCorrectParams.SetGammaInfo(temp);
                    Array.Copy(RFI_Temp.Data, 165, temp, 0, temp.Length);
                    scanProp.ScanCorrectParams.SetCommCoefInfo(temp);
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000400u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    byte[] temp = new byte[8];
                    // Correction parameters come from fixed offsets of the 0x02000400 block: 244,
                    // 257-264, 254 onward, 76 and 56 onward. The two range lengths come from
                    // AddressMappingScanner, and the whole block also goes to
                    // SetDynamicCrrectionGray.
                    scanProp.ScanCorrectParams.CorrectionThresholdState = RFI_Temp.Data[244];
                    Array.Copy(RFI_Temp.Data, 257, temp, 0, temp.Length);
                    scanProp.ScanCorrectParams.SetMulitCoefInfo(temp);
                    temp = new byte[AddressMappingScanner.Scanner_CorrectionTranRangeAddr_length];
                    Array.Copy(RFI_Temp.Data, 254, temp, 0, temp.Length);
                    scanProp.ScanCorrectParams.SetTranRangeInfo(temp);
                    scanProp.ScanCorrectParams.DynamicTranRangeValue = RFI_Temp.Data[76];
                    temp = new byte[AddressMappingScanner.Scanner_CorrectionWhiteThresholdValueAddr_length];
                    Array.Copy(RFI_Temp.Data, 56, temp, 0, temp.Length);
                    scanProp.ScanCorrectParams.SetDynamicRangeValue(temp);
                    scanProp.ScanCorrectParams.SetDynamicCrrectionGray(RFI_Temp.Data);
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000000u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // Byte 363 packs three fields: bits 4-6 (double lock on when equal to 5), bits
                    // 2-3 and bits 0-1. For 0x56, bits 4-6 are 5 so IsStartDoubleLock is true,
                    // CurrentPosition is 1 and CurrentPhase is 2.
                    int temp = RFI_Temp.Data[363];
                    int StartDoubleLock = (((temp) & 0b01110000) >> 4);
                    int CurrentPosition = (((temp) & 0b00001100) >> 2);
                    int CurrentPhase = ((temp) & 0b00000011);
                    scanProp.IsStartDoubleLock = StartDoubleLock == 5;
                    scanProp.CurrentPosition = CurrentPosition;
                    scanProp.CurrentPhase = CurrentPhase;
                    // Byte 362 is used only when the chip property is ICN2038S, where it becomes
                    // RDelayTime.
                    temp = RFI_Temp.Data[362];

                    if (scanProp.ChipPropey is ChipICN2038SExtendProperty)
                    {
                        (scanProp.ChipPropey as ChipICN2038SExtendProperty).RDelayTime = temp;
                    }
                }

                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x03000780u);
                if (RFI_Temp == null || RFI_Temp.Data == null)
                {
                    res = ReadResult.ParmError;
                }
                else
                {
                    // The block must hold at least 4 header bytes; the 68-byte block leaves 64
                    // bytes of swap info.
                    scanProp.MonitorGroupSwapInfo = new byte[RFI_Temp.Data.Length - 4];
                    scanProp.MonitorGroupSwapEnable = RFI_Temp.Data[0] == 0x5;
                    Array.Copy(RFI_Temp.Data, 4, scanProp.MonitorGroupSwapInfo, 0, scanProp.MonitorGroupSwapInfo.Length);
                }

                //发送单片机箱体信息请求
                if (MarsDataSend.SendCommandByScanner(serverProxy, scanPos, 0x0100009Du, "", new byte[] { 0xA5 }))
                {
                    // This read happens only if the one-byte 0xA5 request was sent successfully. A
                    // failed send leaves CabinetInfo unchanged, while a null reply sets an empty
                    // CabinetInfomation.
                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, 0x16000000u, "", 16, 1000, 5);
                    scanProp.CabinetInfo = data != null ? GetCabinetInfo(data) : new CabinetInfomation();
                }


                //读取通道信息
                if (GetChannelEnable(scanProp.StandardLedModuleProp.ChannelEnableData, out var ChannelNumber) && ChannelNumber > 0)
                {
                    // Reached only when GetChannelEnable reports enabled with a positive channel
                    // count.
                    RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x26000000u);
                    if (RFI_Temp == null || RFI_Temp.Data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        // Channel bytes are ChannelNumber / 8 rounded up, so 20 channels need 3
                        // bytes, copied from the start of the 256-byte 0x26000000 block.
                        scanProp.StandardLedModuleProp.ChannelData = new byte[(int)Math.Ceiling(ChannelNumber / 8.0)];
                        Array.Copy(RFI_Temp.Data, 0, scanProp.StandardLedModuleProp.ChannelData, 0, scanProp.StandardLedModuleProp.ChannelData.Length);
                    }
                }

                if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9960)
                {
                    RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x0E000000u);
                    if (RFI_Temp == null || RFI_Temp.Data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        // LS9960 copies 2048 bytes from the 0x0E000000 entry, so that cached block
                        // must hold at least 2048 bytes before the chip calculator runs.
                        scanProp.LS9960Data.PmData = new byte[2048];
                        Array.Copy(RFI_Temp.Data, 0, scanProp.LS9960Data.PmData, 0, scanProp.LS9960Data.PmData.Length);
                        SaveLS99XXChipConfig(scanProp);
                    }
                }
                else if (scanProp.StandardLedModuleProp.DriverChipType == ChipType.Chip_LS9918)
                {
                    RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x10000000u);
                    if (RFI_Temp == null || RFI_Temp.Data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        // LS9918 takes its 1024-byte PM data from 0x10000000 before running the
                        // chip calculator.
                        scanProp.LS9918Data.PmData = new byte[1024];
                        Array.Copy(RFI_Temp.Data, 0, scanProp.LS9918Data.PmData, 0, scanProp.LS9918Data.PmData.Length);
                        SaveLS99XXChipConfig(scanProp);
                    }
                }

                //获取刷新率自动调节参数
                if (scanProp.ChipAutoAdjustRefreshRateParam != null && scanProp.ChipAutoAdjustRefreshRateParam is IChipAutoAdjustRefreshRateConfig)
                {
                    // The address and length come from the refresh-rate parameter object; a null
                    // reply is ignored without changing res.
                    byte[] data = MarsDataSend.ReceiveCommandByScanner(serverProxy, scanPos, (scanProp.ChipAutoAdjustRefreshRateParam as IChipAutoAdjustRefreshRateConfig).AutoAdjustParamAddress, "", (scanProp.ChipAutoAdjustRefreshRateParam as IChipAutoAdjustRefreshRateConfig).AutoAdjustParamDataLen, 1000, 5);
                    if (data != null)
                    {
                        if (scanProp.ChipAutoAdjustRefreshRateParam != null && scanProp.ChipAutoAdjustRefreshRateParam is IChipAutoAdjustRefreshRateConfig)
                        {
                            (scanProp.ChipAutoAdjustRefreshRateParam as IChipAutoAdjustRefreshRateConfig).FromAutoAdjustParamBytes(data);
                        }
                    }
                }


                // Bit 4 of 0x02000200 byte 49 is the same bit that made the read pass fetch
                // 0x02000800, so the copy below runs only when that block was requested.
                bool isBrightAdjust1 = false;
                RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000200u);
                if (RFI_Temp != null && RFI_Temp.Data != null)
                {
                    isBrightAdjust1 = ((RFI_Temp.Data[49] >> 4) & 0x1) == 1;
                }
                if (scanProp.StandardLedModuleProp.DriverChipType.IsCabinetToolChip && isBrightAdjust1)
                {
                    // For cabinet-tool chips with that bit set, non-null chip data enables copying
                    // the 1024-byte 0x02000800 block and the 8192-byte 0x37000000 block.
                    var chipDataBase = ChipDataMaker.GetChipInfo(scanProp.StandardLedModuleProp.DriverChipType);
                    if (chipDataBase != null)
                    {
                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x02000800u);
                        if (RFI_Temp == null || RFI_Temp.Data == null)
                        {
                            res = ReadResult.ParmError;
                        }
                        else
                        {
                            scanProp.AutobyteFrequency21 = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, scanProp.AutobyteFrequency21, 0, scanProp.AutobyteFrequency21.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37000000u);
                        if (RFI_Temp == null || RFI_Temp.Data == null)
                        {
                            res = ReadResult.ParmError;
                        }
                        else
                        {
                            scanProp.Frequency21Param = new byte[8192];
                            Array.Copy(RFI_Temp.Data, 0, scanProp.Frequency21Param, 0, scanProp.Frequency21Param.Length);
                        }
                    }

                    var chipSpecialInfo = ChipDataMaker.GetChipSpecialICDataBase(scanProp.StandardLedModuleProp.DriverChipType);
                    if (chipSpecialInfo != null)
                    {
                        // Only a missing RamHeader block sets ParmError; each later image is
                        // copied only when its block is long enough, and is otherwise left as it
                        // was.
                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37200000u);
                        if (RFI_Temp == null || RFI_Temp.Data == null)
                        {
                            res = ReadResult.ParmError;
                        }
                        else
                        {
                            chipSpecialInfo.RamHeader = new byte[32];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RamHeader, 0, chipSpecialInfo.RamHeader.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37200200u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 384)
                        {
                            chipSpecialInfo.NormalLatRam = new byte[128];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.NormalLatRam, 0, chipSpecialInfo.NormalLatRam.Length);

                            chipSpecialInfo.NormalDecodeRAM = new byte[256];
                            Array.Copy(RFI_Temp.Data, 128, chipSpecialInfo.NormalDecodeRAM, 0, chipSpecialInfo.NormalDecodeRAM.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37200680u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.NormalRAMA = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.NormalRAMA, 0, chipSpecialInfo.NormalRAMA.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37200A80u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.NormalRAMB = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.NormalRAMB, 0, chipSpecialInfo.NormalRAMB.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37200E80u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.NormalICReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.NormalICReg, 0, chipSpecialInfo.NormalICReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37201280u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.NormalParamReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.NormalParamReg, 0, chipSpecialInfo.NormalParamReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37201680u);
                        // Blocks like this one hold a 128-byte latch image at offset 0 and a
                        // 256-byte decode image at offset 128, each guarded by its own length
                        // check.
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 128)
                        {
                            chipSpecialInfo.PowerOnLatRam = new byte[128];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.PowerOnLatRam, 0, chipSpecialInfo.PowerOnLatRam.Length);
                        }
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 384)
                        {
                            chipSpecialInfo.PowerOnDecodeRAM = new byte[256];
                            Array.Copy(RFI_Temp.Data, 128, chipSpecialInfo.PowerOnDecodeRAM, 0, chipSpecialInfo.PowerOnDecodeRAM.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37201B00u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.PowerOnRAMA = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.PowerOnRAMA, 0, chipSpecialInfo.PowerOnRAMA.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37201F00u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.PowerOnRAMB = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.PowerOnRAMB, 0, chipSpecialInfo.PowerOnRAMB.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37202300u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.PowerOnICReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.PowerOnICReg, 0, chipSpecialInfo.PowerOnICReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37202700u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.PowerOnParamReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.PowerOnParamReg, 0, chipSpecialInfo.PowerOnParamReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37202B00u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 128)
                        {
                            chipSpecialInfo.SpotCheckLatRam = new byte[128];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.SpotCheckLatRam, 0, chipSpecialInfo.SpotCheckLatRam.Length);
                        }
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 384)
                        {
                            chipSpecialInfo.SpotCheckDecodeRAM = new byte[256];
                            Array.Copy(RFI_Temp.Data, 128, chipSpecialInfo.SpotCheckDecodeRAM, 0, chipSpecialInfo.SpotCheckDecodeRAM.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37202F80u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.SpotCheckRAMA = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.SpotCheckRAMA, 0, chipSpecialInfo.SpotCheckRAMA.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37203380u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.SpotCheckRAMB = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.SpotCheckRAMB, 0, chipSpecialInfo.SpotCheckRAMB.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37203780u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.SpotCheckICReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.SpotCheckICReg, 0, chipSpecialInfo.SpotCheckICReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37203B80u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.SpotCheckParamReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.SpotCheckParamReg, 0, chipSpecialInfo.SpotCheckParamReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37203F80u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 128)
                        {
                            chipSpecialInfo.RBPointLatRam = new byte[128];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RBPointLatRam, 0, chipSpecialInfo.RBPointLatRam.Length);
                        }
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 384)
                        {
                            chipSpecialInfo.RBPointDecodeRAM = new byte[256];
                            Array.Copy(RFI_Temp.Data, 128, chipSpecialInfo.RBPointDecodeRAM, 0, chipSpecialInfo.RBPointDecodeRAM.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37204400u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.RBPointRAMA = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RBPointRAMA, 0, chipSpecialInfo.RBPointRAMA.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37204800u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.RBPointRAMB = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RBPointRAMB, 0, chipSpecialInfo.RBPointRAMB.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37204C00u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.RBPointICReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RBPointICReg, 0, chipSpecialInfo.RBPointICReg.Length);
                        }

                        RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x37205000u);
                        if (RFI_Temp != null && RFI_Temp.Data != null && RFI_Temp.Data.Length >= 1024)
                        {
                            chipSpecialInfo.RBPointParamReg = new byte[1024];
                            Array.Copy(RFI_Temp.Data, 0, chipSpecialInfo.RBPointParamReg, 0, chipSpecialInfo.RBPointParamReg.Length);
                        }
                    }
                }


                // 64-data-group boards copy 32 bytes from offset 128 of 0x28000000 into
                // GroupSwapInfo positions 32-63. That block holds data only if
                // UpdateIrRegularDataGroupOutputInfo supplied it, since the read pass skips it.
                if (scanProp.Is64DataGroup)
                {
                    RFI_Temp = _registerAddrs.Find(c => c.ScanboardAddr == 0x28000000u);
                    if (RFI_Temp == null || RFI_Temp.Data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        Array.Copy(RFI_Temp.Data, 128, scanProp.GroupSwapInfo, sizeof(byte) * 32, sizeof(byte) * 32);
                    }
                }

                //读取灰度表
                if (_isSupportTBSGamma && (scanProp.GammaValue == 0xFF || scanProp.GammaValue == 0xFE))
                {
                    // The TBS entry is found by type because TBSGammaCalculateLenth may have moved
                    // its address. NewGammaTable is sized from the entry Length: 3072 for RGB,
                    // 12288 for BT656, otherwise the 4096 set by the read pass.
                    RFI_Temp = _registerAddrs.Find(c => c.VariableTypeInfo == VariableType.TBSCustomGamma);
                    if (RFI_Temp == null || RFI_Temp.Data == null)
                    {
                        res = ReadResult.ParmError;
                    }
                    else
                    {
                        scanProp.NewGammaTable = new byte[RFI_Temp.Length];
                        Array.Copy(RFI_Temp.Data, 0, scanProp.NewGammaTable, 0, scanProp.NewGammaTable.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the sections above ends with ReadFailed and false, leaving
                // scanProp holding whatever was filled so far.
                SystemLogCtrl.Error(string.Format("解析接收卡数据异常，ex：{0}", ex));
                res = ReadResult.ReadFailed;
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取二进制列表
        /// </summary>
        /// <returns></returns>
        public List<RegisterFormatInfo> GetBinListData()
        {
            // The first call removes the 0x02000200 entry and appends a reset entry with a 2000 ms
            // sleep; a later read pass would then find no second config block.
            AdditionalRegisterAddr();
            // The live list is returned, not a copy, so callers see and can change the same
            // entries the read and decode methods use.
            return _registerAddrs;
        }
        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="pointTable"></param>
        public void UpdatePointTable(byte[] pointTable)
        {
            // Replaces the point-table bytes and makes Length match; pointTable must be non-null,
            // and GetBinListData callers then see this data at 0x04000000.
            var temp = _registerAddrs.Find(p => p.ScanboardAddr == 0x04000000u);
            if (temp != null)
            {
                temp.Data = pointTable;
                temp.Length = pointTable.Length;
            }
        }

        /// <summary>
        /// Set only by failed reads in the ILSChipParamRegistor branch, and reset at the start of
        /// ReadFormatPainterData.
        /// </summary>
        private bool _isSendXML = false;//传送XML

        /// <summary>
        /// Meaningful only after GetScanBoardPropertyByData has run for the current read.
        /// </summary>
        public bool GetIsSendXML()
        {
            return _isSendXML;
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="pointTable"></param>
        public void UpdateIrRegularDataGroupOutputInfo(byte[] pointTable)
        {
            // Supplies the 0x28000000 block that the read pass never fetches. It must be called
            // before GetScanBoardPropertyByData for the 64-data-group copy to find data; Length
            // follows the buffer.
            var temp = _registerAddrs.Find(p => p.ScanboardAddr == 0x28000000u);
            if (temp != null)
            {
                temp.Data = pointTable;
                temp.Length = pointTable.Length;
            }
        }

    }

}
