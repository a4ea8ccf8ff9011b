/*
 * Reads a scan board's format data through the server proxy and turns it into a board property,
 * and packs the register records of a per-instance FormatPainter into a binary configuration
 * image. ReadScanBorad converts the read data only after the read itself succeeds. GetBin takes
 * the painter's record list and writes a 64-byte header starting with "RCCB", then one record per
 * item that has data. Total length, CRC and IC type are then patched into that header. The update
 * methods and GetIsSendXML forward straight to the same painter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Nova.LCT.GigabitSystem.Common;

namespace ScanBoardFormatPainter
{
    public class ScannerReaderOperate
    {
        private readonly LCT.Utils.Models.ScanBoardPositionNew _scanPos;
        private readonly FormatPainter _formatPainter = null; //扫描板格式化数据
        private readonly Nova.LCT.Message.Client.ILCTServerBaseProxy _serverProxy = null;//服务器管理类

        public ScannerReaderOperate(Nova.LCT.Message.Client.ILCTServerBaseProxy serverProxy, LCT.Utils.Models.ScanBoardPositionNew scanPos, bool isSupportTBS)
        {
            _serverProxy = serverProxy;
            _scanPos = scanPos;
            _formatPainter = new FormatPainter(isSupportTBS);
        }

        /// <summary>
        /// Both outputs keep their defaults (null property, ReadFailed) unless
        /// ReadFormatPainterData returns true; only then does GetScanBoardPropertyByData set them.
        /// </summary>
        public void ReadScanBorad(out Nova.LCT.GigabitSystem.Common.ScanBoardProperty scanProp, out ScanBoardFormatPainter.Mode.ReadResult res)
        {
            scanProp = null;
            res = ScanBoardFormatPainter.Mode.ReadResult.ReadFailed;
            if (_formatPainter.ReadFormatPainterData(_serverProxy, _scanPos))
            {
                _formatPainter.GetScanBoardPropertyByData(_serverProxy, _scanPos, out scanProp, out res);
            }
        }

        public void UpdatePointTable(byte[] pointTable)
        {
            _formatPainter.UpdatePointTable(pointTable);
        }

        public void UpdateIrRegularDataGroupOutputInfo(byte[] pointTable)
        {
            _formatPainter.UpdateIrRegularDataGroupOutputInfo(pointTable);
        }

        /// <summary>
        /// 获取扫描板配置文件
        /// </summary>
        /// <returns></returns>
        public byte[] GetBin()
        {
            var listData = _formatPainter.GetBinListData();//获取需要发送的数据
            return GetScannerBinData(listData);//组装数据成二进制文件
        }

        /// <summary>
        /// 组装数据成二进制文件
        /// </summary>
        private byte[] GetScannerBinData(List<ScanBoardFormatPainter.Mode.RegisterFormatInfo> items)
        {
            // Written little-endian into header bytes 10 and 11 after the CRC.
            ushort defaultIcType = 1001;

            MemoryStream stream = new System.IO.MemoryStream();//内存流
            byte[] headInfo = System.Text.Encoding.ASCII.GetBytes("RCCB");//"RCCB"
            stream.Write(headInfo, 0, headInfo.Length);
            // Leaves bytes 4..63 for the header fields patched in after the records are written;
            // the first record always starts at offset 64, and the gap reads back as zeros, also
            // when no record follows.
            stream.Seek(64, SeekOrigin.Begin);
            stream.SetLength(64);

            foreach (var item in items)//遍历需要发送下去的内容
            {
                byte[] data = GetOneRecordData(item);
                // A record whose Data is null is dropped entirely rather than written as an empty
                // record.
                if (data == null)
                {
                    continue;
                }
                stream.Write(data, 0, data.Length);
            }
            byte[] buffer = stream.ToArray();
            // The length includes the 64-byte header; for example, one record carrying 8 data
            // bytes gives 64 + 40 = 104, stored low byte first in bytes 4 to 7.
            int length = buffer.Length;
            buffer[4] = (byte)length;//文件数据大小，包括头文件长度64
            buffer[5] = (byte)(length >> 8);
            buffer[6] = (byte)(length >> 16);
            buffer[7] = (byte)(length >> 24);

            // The CRC covers only the record area after the header, with seed 0x5555; if no
            // records were written, the span length is 0. The result is stored low byte first in
            // bytes 8 and 9.
            ushort codeValue = Nova.LCT.GigabitSystem.Common.CustomTransform.CaculateCRC(buffer, 64, length - 64, 0x5555);
            buffer[8] = (byte)codeValue;
            buffer[9] = (byte)(codeValue >> 8);

            buffer[10] = (byte)defaultIcType;
            buffer[11] = (byte)(defaultIcType >> 8);
            return buffer;
        }

        /// <summary>
        /// 拼接发送的数据
        /// </summary>
        private byte[] GetOneRecordData(ScanBoardFormatPainter.Mode.RegisterFormatInfo record)
        {
            if (record.Data == null)
            {
                return null;
            }

            // Each record has a fixed 32-byte header before its data, so 8 data bytes give a
            // 40-byte record; bytes 16 to 31 are left zero.
            int recordLength = record.Data.Length + 32;//单个记录长度
            // Every record is written with operation type 1 in bytes 4 and 5.
            int operateType = 1;//操作类型
            int valueLength = record.Data.Length;//记录值的长度
            int sleepTime = record.SleepTime;//下发命令后的等待时间

            #region 赋值
            byte[] data = new byte[recordLength];

            data[0] = (byte)recordLength;//记录长度四字节
            data[1] = (byte)(recordLength >> 8);
            data[2] = (byte)(recordLength >> 16);
            data[3] = (byte)(recordLength >> 24);

            data[4] = (byte)operateType;
            data[5] = (byte)(operateType >> 8);

            // Like the other multi-byte fields here, the address is stored little-endian.
            data[6] = (byte)record.ScanboardAddr;//扫描板内部寄存器地址,4字节
            data[7] = (byte)(record.ScanboardAddr >> 8);
            data[8] = (byte)(record.ScanboardAddr >> 16);
            data[9] = (byte)(record.ScanboardAddr >> 24);

            data[10] = (byte)valueLength;//项的数据长度
            data[11] = (byte)(valueLength >> 8);
            data[12] = (byte)(valueLength >> 16);
            data[13] = (byte)(valueLength >> 24);

            // Only the low 16 bits of SleepTime fit in bytes 14 and 15; larger values are
            // truncated.
            data[14] = (byte)sleepTime;//下发命令之后的延时时间
            data[15] = (byte)(sleepTime >> 8);
            Array.Copy(record.Data, 0, data, 32, valueLength);
            #endregion

            return data;
        }

        public bool GetIsSendXML()
        {
            return _formatPainter.GetIsSendXML();
        }
    }
}
