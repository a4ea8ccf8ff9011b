/*
 * Checks whether one scan board is free by polling it and blocking until the poll settles or a
 * timeout passes. CheckScannerIsFree packs the board position into a PackInfo and starts
 * ExcuteCheck with the given interval and repeat count. It then waits on an AutoResetEvent that
 * both the success handler and the failure handler set.
 */
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;
using RSG;
using System.Threading;

namespace LCT.DataManager.CommonDataManager
{
    public static class HardwarePoll
    {
        /// <summary>
        /// 检查指定扫描器是否空闲
        /// </summary>
        /// <param name="serverProxy">服务器代理接口</param>
        /// <param name="scanBoardPosition">扫描位置信息</param>
        /// <param name="timeout">超时时间（毫秒）</param>
        /// <param name="interval">轮询间隔时间（毫秒）</param>
        /// <param name="excutCount">执行次数</param>
        /// <returns>如果扫描器空闲，则返回true；否则返回false</returns>
        public static bool CheckScannerIsFree(ILCTServerBaseProxy serverProxy, Utils.Models.ScanBoardPositionNew scanBoardPosition, int timeout, int interval, int excutCount)
        {
            AutoResetEvent pollAutoResetEvent = new AutoResetEvent(false);
            // FPGA状态为0时表示它是空闲状态
            CheckResult pollResult = CheckResult.Success;
            string exMessage = string.Empty;            

            // SenderIndex and PortIndex are narrowed to byte and ScanBdIndex to ushort, so
            // positions must fit those ranges to reach the intended board.
            PollingScannerRegisterAccessor pollScanRegAccr = new PollingScannerRegisterAccessor(serverProxy);
            //调用扫描器轮询接口，进行扫描器轮询，并传入轮询间隔时间和执行次数
            //如果最后一次执行的OnResult事件返回0，则表示当前扫描器空闲
            RSG.Promise<CheckResult> promise = pollScanRegAccr.ExcuteCheck(serverProxy, new PollingScannerRegisterAccessor.PackInfo()
            {
                Com = scanBoardPosition.SelectedPortName,
                Sender = (byte)scanBoardPosition.SenderIndex,
                Port = (byte)scanBoardPosition.PortIndex,
                Scanner = (ushort)scanBoardPosition.ScanBdIndex
            }, interval, excutCount);
            promise.Then((result) =>
            {
                // 轮询成功
                pollResult = result;
                pollAutoResetEvent.Set();
            }).Catch((ex) =>  // 轮询失败
            {
                exMessage = ex.Message;
                pollAutoResetEvent.Set();
                SystemLogCtrl.Error("HardwarePoll >> CheckScannerIsFree >> " + ex.Message);
            });

            // FPGA轮不到指明触发点位置的位置，则说明轮询不出来，此处进行报错。
            if (!pollAutoResetEvent.WaitOne(timeout, false) || pollResult != CheckResult.Success || !string.IsNullOrEmpty(exMessage))
            {
                // Three failures land here: no answer within timeout, a result other than Success,
                // or a rejected promise.
                SystemLogCtrl.Error($"HardwarePoll >> CheckScannerIsFree >> 轮训详情：{scanBoardPosition.SelectedPortName}-{scanBoardPosition.SenderIndex}-{scanBoardPosition.PortIndex}-{scanBoardPosition.ScanBdIndex}-{timeout}-{interval}-{excutCount}");
                // pollResult still holds its initial Success after a timeout and after a
                // rejection, so both cases log the timeout line. For a rejection, the exception
                // text was already logged by the Catch handler.
                if (pollResult == CheckResult.Success)
                {
                    SystemLogCtrl.Error("HardwarePoll >> CheckScannerIsFree >> 轮训超时！ ");

                }
                else
                    SystemLogCtrl.Error("HardwarePoll >> CheckScannerIsFree >> 轮训失败：" + pollResult.ToString());
                return false;
            }
            return true;
        }
    }
}
