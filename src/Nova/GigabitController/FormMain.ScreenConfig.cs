/*
 * Handles the main window's screen-configuration work: hidden key sequences that reveal tools,
 * relaying monitoring and acquisition settings to an asynchronous device proxy, and opening the
 * screen-configuration dialogs. The LED toolbar click takes a lock flag and shows
 * FrmSysConfigMode. It then starts a task that calls ReadRxCfgxAndInitFrm back on the UI thread.
 * That method reads device capabilities through DeviceInfoOperate and creates or refreshes the
 * shared _ledScreenConfig form. DeviceInfoOperate fills global capability flags that
 * GetSendersFun, GetNcpStatus and GetSenderMode extend or override, so their call order matters.
 * UserDefinedInit rebuilds a menu from the files in a user-defined folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DataManagerHelper;
using LCT.DataManager.TGDataManager;
using SelveTra;
using LCT.Global.Global;
using LCT.Utils;
using LCTServerBaseProxy;
using Nova.Control.ModuleCabinetControl;
using Nova.Control.ModuleCabinetControl.Common;
using Nova.Control.ModuleCabinetControl.Helper;
using Nova.Control.ModuleCabinetControl.Models;
using Nova.FuncCard.Management;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.Common.Extensions;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.EDID;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.GigabitSystem.UI;
using Nova.Windows.Forms;
using Nova.LCT.GigabitSystem.UI.BLL;
using Nova.LCT.GigabitSystem.UI.Common;
using Nova.LCT.NCPF0016Processor;
using Nova.LCT.NCPF0017Processor;
using Nova.LCT.NCPF0027Processor;
using Nova.LCT.NCPF0028Processor;
using Nova.LCT.NCPF0029Processor;
using Nova.LCT.NCPF0030Processor;
using Nova.LCT.NCPF0031Processor;
using BaseDataManager;
using BaseDataManager.DataManager;
using Nova.LCT.Ncp.Manager;
using Nova.LCT.NCPF0001Processor;
using Nova.LCT.NCPF0002Processor;
using Nova.LCT.NCPF0003Processor;
using Nova.LCT.NCPF0004Processor;
using Nova.LCT.NCPF0005Processor;
using Nova.LCT.NCPF0006Processor;
using Nova.LCT.NCPF0007Processor;
using Nova.LCT.NCPF0009Processor;
using Nova.LCT.NCPF0012Processor;
using Nova.LCT.NCPF0013Processor;
using Nova.LCT.NCPF0014Processor;
using Nova.LCT.NCPF0015Processor;
using Nova.LCT.NCPF0019Processor;
using Nova.LCT.NCPF0020Processor;
using Nova.LCT.NCPF0021Processor;
using Nova.LCT.NCPF0022Processor;
using Nova.LCT.NCPF0023Processor;
using Nova.LCT.NCPF0024Processor;
using Nova.LCT.NCPF0025Processor;
using Nova.LCT.NCPF0032Processor;
using Nova.LCT.NCPF0033Processor;
using Nova.LCT.NCPF0034Processor;
using Nova.LCT.NCPF0035Processor;
using Nova.LCT.NCPF0036Processor;
using Nova.LCT.NCPF0037Processor;
using Nova.LCT.NCPF0039Processor;
using Nova.LCT.NCPF0040Processor;
using Nova.LCT.NCPF0041Processor;
using Nova.LCT.NCPF0043Processor;
using Nova.LCT.NCPF0044Processor;
using Nova.LCT.NCPF0045Processor;
using Nova.LCT.NCPF0046Processor;
using Nova.LCT.NCPF0047Processor;
using Nova.LCT.NCPF0048Processor;
using Nova.LCT.NCPF0049Processor;
using Nova.LCT.UI.SysScenceEffectConfig;
using Nova.LCT.UI.SysScenceEffectConfig.Common.Extend;
using Nova.Monitoring.Common;
using LctConst = Nova.LCT.GigabitSystem.Common.ConstValue;
using ScanBdShowType = Nova.LCT.Ncp.Manager.NcpFileModel.ScanBdShowType;

namespace Nova.GigabitController
{
	/// <summary>
	///		软件主窗体
	/// </summary>
	public partial class FormMain : Form, ILCTFunctionForm
	{
		/// <summary>
		/// 每个按键自检密码的比较,防止材料间的重复(会导致进入某种模式,起到切换的作用)影响正常材料间的重复判断,如(94代码既可以是端口页签的,也可以是屏体编辑页签的)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormMain_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Every hidden sequence below is matched one keystroke at a time. A key equal to the
			// expected character advances that sequence's index, and any other key resets it to 0.
			// The mismatching key is not re-tested as a first character. For a four-character
			// sequence, three correct keys followed by a wrong one leave the index at 0.
			try
			{
				if (e.KeyChar == _password[_currentIndex])
				{
					_currentIndex++;
				}
				else
				{
					_currentIndex = 0;
				}

				// A completed sequence toggles the self-test button. Typing it once shows the
				// button and typing it again hides it, tracked by _isCurShowSelfTest.
				if (_currentIndex == _password.Length)
				{
					_currentIndex = 0;
					if (!_isCurShowSelfTest)
					{
						toolStripButton_selfTest.Visible = true;
					}
					else
					{
						toolStripButton_selfTest.Visible = false;
					}

					_isCurShowSelfTest = !_isCurShowSelfTest;
				}

				//保存录制发送的数据
				if (_userLoginInfo.UserLoginType == UserLoginType.UserTypeDeveloper
					|| _userLoginInfo.UserLoginType == UserLoginType.UserTypeDemoAdmin
					|| _userLoginInfo.UserLoginType == UserLoginType.UserTypeAdmin)
				{
					// These three sequences share one action. They are only matched for developer,
					// demo-admin and admin logins, and a non-admin's keystrokes leave their
					// indexes unchanged.
					if (e.KeyChar == _passwordP[_currentIndexP])
					{
						_currentIndexP++;
					}
					else
					{
						_currentIndexP = 0;
					}

					if (e.KeyChar == _passwordP1[_currentIndexP1])
					{
						_currentIndexP1++;
					}
					else
					{
						_currentIndexP1 = 0;
					}

					if (e.KeyChar == _passwordP2[_currentIndexP2])
					{
						_currentIndexP2++;
					}
					else
					{
						_currentIndexP2 = 0;
					}


					// Completing any one of the three sequences resets all three indexes before
					// LoadPrograms runs. This keeps partial progress in the other two from
					// carrying over.
					if (_currentIndexP == _passwordP.Length
						|| _currentIndexP1 == _passwordP1.Length
						|| _currentIndexP2 == _passwordP2.Length)
					{
						_currentIndexP = 0;
						_currentIndexP1 = 0;
						_currentIndexP2 = 0;
						LoadPrograms();
					}

					// A separate sequence, matched for the same three login types, opens
					// OpenLoadDISProgram.
					if (e.KeyChar == _passwordSID[_currentIndexProgram])
					{
						_currentIndexProgram++;
					}
					else
					{
						_currentIndexProgram = 0;
					}

					if (_currentIndexProgram == _passwordSID.Length)
					{
						_currentIndexProgram = 0;
						OpenLoadDISProgram();
					}
				}


				//写EDID数据
				if (_userLoginInfo.UserLoginType == UserLoginType.UserTypeDeveloper
					|| _userLoginInfo.UserLoginType == UserLoginType.UserTypeAdmin)
				{
					// This sequence is only matched for developer and admin logins. Demo-admin is
					// excluded here, unlike the block above.
					if (e.KeyChar == _edidPW[_curEdidPWIndex])
					{
						_curEdidPWIndex++;
					}
					else
					{
						_curEdidPWIndex = 0;
					}
					if (_curEdidPWIndex == _edidPW.Length)
					{
						_curEdidPWIndex = 0;

						// Any earlier write-EDID window that has not been disposed is disposed
						// first, so only one instance is held in _frmWriteEDID.
						if ((_frmWriteEDID != null) && (!_frmWriteEDID.IsDisposed))
						{
							_frmWriteEDID.Dispose();
							_frmWriteEDID = null;
						}

						//实例化写EDID界面
						_frmWriteEDID = new Form_WriteEDID();
						// The proxy, language files, font and demo flag are set before ShowDialog.
						// The window is modal, so key handling in this form pauses until it
						// closes.
						_frmWriteEDID.LCTServerProxy = this._proxy;
						_frmWriteEDID.StartPosition = FormStartPosition.CenterParent;
						Form_WriteEDID.DefaultEDIDFilePath = ConstFilePath.EDID_FILE_PATH;


						//语言包
						_frmWriteEDID.UpdateLanguage(this._frmWriteEDIDLangFile, _protocalLangFile);
						//更新字体
						_frmWriteEDID.UpdateFont(_softwareFont);
						//单机还是联机
						_frmWriteEDID.IsDemoMode = _isNoHardware;
						//更新端口
						_frmWriteEDID.UpdateSerialPortComBox();
						_frmWriteEDID.ShowDialog(this);

					}
				}


				//更新校正程序密码
				if (_userLoginInfo.UserLoginType == UserLoginType.UserTypeDeveloper ||
					_userLoginInfo.UserLoginType == UserLoginType.UserTypeAdmin)
				{
					// Completing this sequence only makes the threshold menu item visible. It does
					// not hide it again on a later match.
					if (e.KeyChar == _correcPW[_currentCorrect])
					{
						_currentCorrect++;
					}
					else
					{
						_currentCorrect = 0;
					}
					if (_currentCorrect == _correcPW.Length)
					{
						_currentCorrect = 0;
						//更新校正配置文件
						ThresholdToolStripMenuItem.Visible = true;
					}
				}

				//弹出PingBoss配置界面
				if (e.KeyChar == _pwdPingBossConfig[_curIndexPingConfig])
				{
					// This check and the one below run for every login type. Each only reveals a
					// toolbar button and never hides it.
					_curIndexPingConfig++;
				}
				else
				{
					_curIndexPingConfig = 0;
				}
				if (_curIndexPingConfig == _pwdPingBossConfig.Length)
				{
					_curIndexPingConfig = 0;
					toolStripButton_selfConfig.Visible = true;
				}

				//弹出系统配置界面
				if (e.KeyChar == _pwdPingBossConfigAll[_curIndexPingConfigAll])
				{
					_curIndexPingConfigAll++;
				}
				else
				{
					_curIndexPingConfigAll = 0;
				}
				if (_curIndexPingConfigAll == _pwdPingBossConfigAll.Length)
				{
					_curIndexPingConfigAll = 0;
					toolStripButton_SysCfg.Visible = true;
				}

			}
			catch (Exception ex)
			{
				// Any exception in key handling, such as an index past the end of a sequence, is
				// logged and the keystroke is otherwise ignored.
				SystemLogCtrl.Error(ex.ToString());
			}
		}

		/// <summary>
		/// 下发收到的单播包数据对象
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormMain_OnSendHWConfig(object sender, Nova.LCT.GigabitSystem.MonitorClientManager.SendHWConfigEventArgs e)
		{
			// Relays a received configuration only when the proxy is the asynchronous device type.
			// For any other proxy the event is dropped.
			if (_proxy != null && _proxy is LCTServerMessageProxyAsyncDevice)
			{
				var info = new HWConfig();

				info.SN = e.ConfigInfo.SN;

				if (e.ConfigInfo.MonitoringCardConfig.MonitoringEnable)
				{
					// Full monitoring takes priority over the smart module when both are enabled.
					// If neither flag is set, MonitoringType keeps its default value.
					info.MonitoringType = (byte)Nova.Control.ModuleCabinetControl.Common.DataOfMonitoringModuleType.DeviceModule;
				}
				else if (e.ConfigInfo.MonitoringCardConfig.SmartModuleEnable)
				{
					info.MonitoringType = (byte)Nova.Control.ModuleCabinetControl.Common.DataOfMonitoringModuleType.SmartModule;
				}

				List<ParameterMonitoringConfig> paramConfigTable =
					e.ConfigInfo.MonitoringCardConfig.ParameterConfigTable;

				// A null or empty parameter table leaves info.ConfigTable unset. Otherwise each
				// entry is copied field by field into a new HWConfig entry at the same index.
				if (paramConfigTable != null && paramConfigTable.Count > 0)
				{
					info.ConfigTable = new HWConfig.ParameterMonitoringConfig[paramConfigTable.Count];

					for (var i = 0; i < info.ConfigTable.Length; i++)
					{
						ParameterMonitoringConfig paramConfig = e.ConfigInfo.MonitoringCardConfig.ParameterConfigTable[i];

						var config = new HWConfig.ParameterMonitoringConfig();

						config.ConfigType = (byte)paramConfig.Type;
						config.GeneralParam = paramConfig.GeneralExtendedConfig;
						config.MonitoringEnable = paramConfig.MonitoringEnable;
						config.ParamType = (byte)paramConfig.ConfigMode;
						config.ExtendParam = paramConfig.ReservedConfig;

						// AdvParam is only created when the entry has extended configs. Each
						// element pairs a receive-card id with that config's ParameterCount, which
						// goes into ParamContent.
						if (paramConfig.ExtendedConfig != null && paramConfig.ExtendedConfig.Count > 0)
						{
							config.AdvParam = new HWConfig.ParameterExtendedConfig[paramConfig.ExtendedConfig.Count];

							for (var j = 0; j < config.AdvParam.Length; j++)
							{
								config.AdvParam[j] = new HWConfig.ParameterExtendedConfig()
								{
									ReceiveCardId = paramConfig.ExtendedConfig[j].ReceiveCardId,
									ParamContent = paramConfig.ExtendedConfig[j].ParameterCount
								};
							}
						}

						info.ConfigTable[i] = config;
					}
				}


				((Nova.LCT.GigabitSystem.Common.LCTServerMessageProxyAsyncDevice)_proxy).SendAsynsHWConfig(e.ConfigInfo.SN, info);
			}
		}

		/// <summary>
		/// 异步采集控制器下发默认设置
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormMain_OnSendAcquisitionConfig(object sender, Nova.LCT.GigabitSystem.MonitorClientManager.SendAcquisitionConfigEventArgs e)
		{
			//此时发送控制器采集默认配置信息，需要保存到远程登录控制器上
			if (_proxy != null && _proxy is LCTServerMessageProxyAsyncDevice)
			{
				// Copies the three acquisition settings from the event into a new
				// AcquisitionConfig. Like the handler above, this does nothing unless the proxy is
				// the asynchronous device type.
				var config = new AcquisitionConfig()
				{
					DataPeriod = e.ConfigInfo.DataPeriod,
					IsAutoRefresh = e.ConfigInfo.IsAutoRefresh,
					RetryCount = e.ConfigInfo.RetryCount
				};

				((LCTServerMessageProxyAsyncDevice)_proxy).SendAsyncAcquisitionConfig("", config);
			}
		}


		/// <summary>
		/// 显示/隐藏LED配置界面
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void toolStripButton_LED_Click(object sender, EventArgs e)
		{
			try
			{
				// Records a named usage event with no properties before any branching. It
				// therefore runs even when the click does nothing else.
				Nova.LCT.GigabitSystem.CloudServerManager.ShenceDataTransfer.TransferData("显示屏配置", new Hashtable());
				if (Nova.LCT.GigabitSystem.Common.CustomTransform.IsSystemController(_hwCardType))
				{
					// Interlocked.Exchange sets the flag to 1 and returns its old value. Only a
					// click that finds 0 proceeds, so a second click while the dialog flow is
					// running is ignored. The finally block sets the flag back to 0 on every exit,
					// including the early returns below.
					if (Interlocked.Exchange(ref _stripBtLockState, 1) == 0)
					{
						#region 隐藏非配屏的窗口

						// Both calls hide other modules, but only the second call's result is kept
						// in isHide and decides whether the dialog opens.
						bool isHide = HideOtherModules(CurDisplayModule.ScreenConfig);
						isHide = HideOtherModules(CurDisplayModule.PingBossReload);

						// When _isColseDisplayAdjustment is false, this click only flips it to
						// true and returns. A later click then goes on to the dialog.
						if (!_isColseDisplayAdjustment)
						{
							_isColseDisplayAdjustment = !_isColseDisplayAdjustment;
							return;
						}

						if (!isHide)
						{
							Interlocked.Exchange(ref _stripBtLockState, 0);
							return;
						}
						#endregion

						// The using block disposes the dialog when the block ends. Everything the
						// main form needs from it is copied out inside the block.
						using (FrmSysConfigMode frmConfig = new FrmSysConfigMode())
						{
							try
							{
								frmConfig.UpdateLanguage(_frmMainLangFile, _protocalLangFile);
								_fontAdjust.Attach(frmConfig);
								frmConfig.ServerProxy = _proxy;
								frmConfig.SenderProp = _senderProp;
								frmConfig.SenderPropDict = _sysCOMSenderDict;
								frmConfig.ScanBoardProp = _scanBoardProp;
								frmConfig.LEDDisplayInfo = _ledDisplayInfoList;
								frmConfig.SenderReduInfoList = _senderReduInfoList;
								// The modulation list and dictionary are deep-cloned, so edits in
								// the dialog do not touch the main form's copies. The list is
								// copied back only by ReadRxCfgxAndInitFrm after a successful OK.
								frmConfig.SenderModulationInfoList =
									Nova.LCT.GigabitSystem.SystemConfig.SerializeHelper.DeepClone(_senderModulationInfoList);
								frmConfig.ChipBuildInAttributeDict = _chipInherentPropertyDict;
								frmConfig.SenderReduInfoDic = _senderRedundancyDic;
								frmConfig.SenderModulationInfoDic =
									Nova.LCT.GigabitSystem.SystemConfig.SerializeHelper.DeepClone(_senderModulationDict);
								frmConfig.AllCommPortLedDisplayDic = _allCommPortLedDisplayDic;
								frmConfig.ScreenConfigType = ScreenConfigType.AdvancedScreenConfig;
								frmConfig.StartPosition = FormStartPosition.CenterParent;
							}
							catch (Exception)
							{
							}
							//其他端口的配屏信息从框架中获取
							DialogResult res = frmConfig.ShowDialog(this);
							IsPingBossReloadShow = frmConfig.loadFileFromPingBoss;
							// Setting IsOnlineCheck to false lets the proxy be treated as the
							// remote object once the configuration screen is in use.
							Form_LEDScreenConfig.IsOnlineCheck = false;//到配屏界面后，有线上线下切换按钮，需要置false，让proxy成为远程对象

							// 是否选择了一个端口 
							if (res != DialogResult.Cancel)
							{
								SelectedPortName = frmConfig.SelectedPortName;
							}

							// Device reads run off the click handler. ReadRxCfgxAndInitFrm
							// re-posts itself to the UI thread with BeginInvoke. Meanwhile the
							// progress form shown below stays up until that method calls
							// CloseProcessForm on each of its paths.
							Task.Factory.StartNew(() =>
							{
								Application.DoEvents();
								ReadRxCfgxAndInitFrm(frmConfig, res);
							});

							var str = string.Empty;
							// Looks up the localized progress text and falls back to the built-in
							// Chinese text when the key is missing.
							if (!Nova.LCT.GigabitSystem.Common.CustomTransform.GetLanguageString("ReadScreenConfigParams", this._hsLangTable, out str))
							{
								str = "正在读取配屏参数... ...";
							}
							ShowProcessForm(str, false);

							//是否发送了配屏信息
							if (res != DialogResult.Cancel)
							{
								// After a non-cancel result, either the reload view replaces the
								// normal configuration form, which is closed and cleared, or the
								// normal form is shown and told the user type and whether a local
								// file was loaded.
								if (IsPingBossReloadShow)
								{
									//显示PingBoss重加载界面
									_ledScreenReload.SetNCPTipVisible(frmConfig.NCPTipVisble);
									_ledScreenReload.Show();
									_ledScreenReload.BringToFront();

									//关掉配屏界面
									if (_ledScreenConfig != null)
									{
										_ledScreenConfig.CloseFormWhenUseScreenReload();
										_ledScreenConfig = null;
									}
								}
								else
								{
									//高级配置用户信息通知普通配屏界面
									if (_ledScreenConfig != null && !_ledScreenConfig.IsDisposed)
										_ledScreenConfig.CurUserLoginType = this._userLoginInfo.UserLoginType;

									//显示正常的配屏界面
									_ledScreenConfig?.Show();
									if (_ledScreenConfig != null)
										_ledScreenConfig.IsFileLoad = frmConfig.GetRadioButton_LocalCfgFileState();
									_ledScreenConfig?.BringToFront();
								}
							}
						}
						Interlocked.Exchange(ref _stripBtLockState, 0);
					}
				}
				//电视卡的情况
				else if (_hwCardType == MonitorCardTypes.MCTRL660_PR02)
				{
					// The TV-card dialog requires exactly one display entry, and it must be a
					// ComplexLEDDisplayInfo. Any other list shows a localized error message
					// instead.
					if (_ledDisplayInfoList != null
						&& _ledDisplayInfoList.Count == 1
						&& _ledDisplayInfoList[0] is ComplexLEDDisplayInfo)
					{
						Frm_TVScreenConfig frmTVConfig = new Frm_TVScreenConfig(
							_selectedPortName, _proxy, _ledDisplayInfoList[0] as ComplexLEDDisplayInfo,
							_chipInherentPropertyDict, 60);

						frmTVConfig.ShowDialog();
					}
					else
					{
						string str = string.Empty;
						if (!Nova.LCT.GigabitSystem.Common.CustomTransform.GetLanguageString("TVCardScreenInfoError", this._hsLangTable, out str))
						{
							str = "电视卡屏体信息不正确！";
						}
						CustomMessageBox.ShowCustomMessageBox(this, str, "");
					}
				}
			}
			catch (Exception ex)
			{
				// Only the exception message is logged here, unlike the full ToString used
				// elsewhere in this form.
				SystemLogCtrl.Error(ex.Message);
			}
			finally
			{
				Interlocked.Exchange(ref _stripBtLockState, 0);
			}
		}

		/// <summary>
		/// 关闭配置获取屏参时的窗体
		/// </summary>
		public void ReadRxCfgxAndInitFrm(FrmSysConfigMode frmConfig, DialogResult res)
		{
			// Called from a worker task, so it posts itself to the UI thread and returns. The
			// posted call takes the else branch.
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new MethodInvoker(() =>
				{
					ReadRxCfgxAndInitFrm(frmConfig, res);
				}));
			}
			else
			{
				// There are three outcomes. Cancel releases the lock and closes the progress form.
				// OK reads device information and, on a successful system send, copies results
				// back. Any other dialog result goes through the full setup further down.
				if (res == DialogResult.Cancel)
				{
					Interlocked.Exchange(ref _stripBtLockState, 0);

					CloseProcessForm();
					return;
				}
				if (res == DialogResult.OK)
				{
					DeviceInfoOperate();

					//成功下发系统参数时(进入PingBoss Reload模式),则使用FrmSysConfigMode中的信息为基础,读取一次屏参
					if (frmConfig.SendSysCfgRes == FrmSysConfigMode.SendSysConfigRes.Success)
					{
						// On a successful send outside reload mode, the dialog's scan-board,
						// redundancy and modulation data become the main form's. Port-wide data is
						// copied only when the dialog reports IsAllCommInfoChanged.
						if (!IsPingBossReloadShow)
						{
							//将屏参信息保存至主界面
							if (frmConfig.ScanBoardProp != null)
							{
								this.ScanBoardProp = frmConfig.ScanBoardProp;
							}
							SenderReduInfoList = frmConfig.SenderReduInfoList;
							SenderModulationInfoList = frmConfig.SenderModulationInfoList;

							if (frmConfig.IsAllCommInfoChanged)
							{
								AllCommPortLedDisplayDic = frmConfig.AllCommPortLedDisplayDic;
								SenderReduInfoDic = frmConfig.SenderReduInfoDic;
							}

							if (_ledScreenConfig == null)
							{
								//models需要此onlineflag信息,所以该处需要提前调用创建
								CreateScreenConfigDialog(frmConfig.LEDDisplayInfo, frmConfig.SelectedPortName, frmConfig.SenderReduInfoList, false);
							}
							LEDDisplayInfoList = frmConfig.LEDDisplayInfo;
							// _ledScreenConfig is non-null here because it was created just above
							// when missing. The two flags mark that redundancy and screen info
							// were already sent.
							_ledScreenConfig.IsSentReduInfo = true;
							_ledScreenConfig.IsSendScreenInfo = true;
						}
						else
						{
							// In reload mode the reload dialog is built from the configuration
							// dialog instead. This path returns without resetting
							// _stripBtLockState here.
							CreatePingBossDialog(frmConfig, false);
							CloseProcessForm();
							return;
						}
					}

					Interlocked.Exchange(ref _stripBtLockState, 0);
					CloseProcessForm();
					return;
				}

				// Reached only for results other than Cancel and OK. The dialog's card type, port,
				// redundancy list and sender properties are adopted before device information is
				// read for that port.
				HWCardType = frmConfig.HWCardType;
				_selectedPortName = frmConfig.SelectedPortName;
				_senderReduInfoList = frmConfig.SenderReduInfoList;
				_senderProp = frmConfig.SenderProp;

				//返回的是当前端口的屏信息
				DeviceInfoOperate();
				// Movie systems always hide the scan-board tab, overriding whatever
				// DeviceInfoOperate decided.
				if (_curSystemType == SystemType.Movies)
				{
					_curScanBdState = ScanBdShowType.Hidden;
				}

				SystemLogCtrl.Info("接收卡页签状态" + _curScanBdState.ToString());
				//660点对点项目专用代码
				if (_hwCardType == MonitorCardTypes.CR660_PR0101)
				{
					// For this card type, the field rate is forced to 60 and the graphics width
					// and height are set to the invalid-word marker.
					this._senderProp.FieldRate = 60.0f;
					this._graphicsDVIPortInfo.GraphicsWidth = Nova.LCT.GigabitSystem.Common.CommDataUti.INVALID_WORD;
					this._graphicsDVIPortInfo.GraphicsHeight = Nova.LCT.GigabitSystem.Common.CommDataUti.INVALID_WORD;
				}

				// Hides the communication message form and records that it was shown, so it can be
				// restored later.
				if (this._commuMessageForm.Visible)
				{
					this._bShowMessageForm = true;
					this._commuMessageForm.Hide();
				}

				// 已经打开的配屏对话框和正在配置的端口是同一个端口
				if ((_ledScreenConfig != null) && _ledScreenConfig.Visible
					&& _ledScreenConfig.SelectedPortName == frmConfig.SelectedPortName)
				{
					if (_ledScreenConfig.WindowState == FormWindowState.Minimized)
					{
						_ledScreenConfig.WindowState = FormWindowState.Normal;
					}
				}
				else
				{
					// 此处将主界面的发送方式赋值给配屏界面使用
					_senderProp.ModalID = (int)_hwCardType;

					// 没有打开任何一个配屏界面
					if (_ledScreenConfig == null)
					{
						//赋值之前给配屏界面创建信息告诉它,这样对外界全局的变量进行赋值是正确的
						stopwatch.Start();
						CreateScreenConfigDialog(frmConfig.LEDDisplayInfo, frmConfig.SelectedPortName, frmConfig.SenderReduInfoList, false);
						stopwatch.Stop();
						SystemLogCtrl.Info(string.Format("FormMain>>CreateScreenConfigDialog>>{0}", stopwatch.ElapsedMilliseconds));
						this._ledScreenConfig.SenderProp = this._senderProp;
						this._ledScreenConfig.ScanBoardInfo = frmConfig.ScanBoardInfo;
						this._ledScreenConfig.CurSenderRedundancyDic = _senderRedundancyDic;
						// A per-port display entry cached in _allCommPortLedDisplayDic is
						// preferred over the dialog's own LEDDisplayInfo.
						if (_allCommPortLedDisplayDic.ContainsKey(frmConfig.SelectedPortName))
						{
							this._ledScreenConfig.LEDDisplayInfo = _allCommPortLedDisplayDic[frmConfig.SelectedPortName];
						}
						else
						{
							this._ledScreenConfig.LEDDisplayInfo = frmConfig.LEDDisplayInfo;
						}

						this._ledScreenConfig.ScanBdShow = this._curScanBdState;
					}
					// 之前打开的界面已经关闭 或者 之前打开的界面是其它对话框
					else if (!_ledScreenConfig.Visible || (_ledScreenConfig.SelectedPortName != frmConfig.SelectedPortName))
					{
						// Re-uses the existing form for a different or hidden port. Every
						// dependent property is pushed again, including the SenderMode_H table
						// built by GetSenderMode.
						_ledScreenConfig.SenderMode_H = SenderMode_H;
						this._ledScreenConfig.SenderProp = this._senderProp;
						this._ledScreenConfig.SelectedPortName = frmConfig.SelectedPortName;
						this._ledScreenConfig.SenderModulationInfoList = this._senderModulationInfoList;
						this._ledScreenConfig.CurSenderRedundancyDic = _senderRedundancyDic;
						this._ledScreenConfig.ScanBoardInfo = frmConfig.ScanBoardInfo;
						if (_allCommPortLedDisplayDic.ContainsKey(frmConfig.SelectedPortName))
						{
							this._ledScreenConfig.LEDDisplayInfo = _allCommPortLedDisplayDic[frmConfig.SelectedPortName];
						}
						else
						{
							this._ledScreenConfig.LEDDisplayInfo = frmConfig.LEDDisplayInfo;
						}
						this._ledScreenConfig.HWCardType = frmConfig.HWCardType         ;
						this._ledScreenConfig.SenderReduInfoList = this._senderReduInfoList;
						this._ledScreenConfig.ScanBoardProp = this._scanBoardProp;
						this._ledScreenConfig.ModuleCabinetDB = this._moduleCabinetDB;
						this._ledScreenConfig.GraphicsDVIInfo = this._graphicsDVIPortInfo;
						this._ledScreenConfig.CurUserLoginType = _userLoginInfo.UserLoginType;
						this._ledScreenConfig.SaveDataToHW = this._saveDataToHWInfo;
						this._ledScreenConfig.IsDemoMode = this._isNoHardware;
						this._ledScreenConfig.ScanBdShow = this._curScanBdState;
					}

					//多屏幅 解决读取多串口的问题
					_ledScreenConfig.IsTestMode = _isDemoMode;
					// ScanBoardInfo is set here from scanBoardCardVer, the version read in
					// DeviceInfoOperate. This replaces the dialog's ScanBoardInfo assigned in both
					// branches above.
					_ledScreenConfig.ScanBoardInfo = this.scanBoardCardVer;

					//是否异步
					if (string.IsNullOrEmpty(frmConfig.SelectedPortName) ||
							frmConfig.ServerProxy.EquipmentTable == null ||
							!frmConfig.ServerProxy.EquipmentTable.ContainsKey(frmConfig.SelectedPortName) ||
							!Nova.LCT.GigabitSystem.Common.HardwareInfo.HardwareInfoList.IsAsynchronous((int)frmConfig.ServerProxy.EquipmentTable[frmConfig.SelectedPortName].ModuleID))
					{
						_ledScreenConfig.isTheAsynchronous = false;
					}
					else
					{
						_ledScreenConfig.isTheAsynchronous = true;
					}

					//根据屏宽高设置Form初始大小
					SetChildFrmShowCenter(this, this._ledScreenConfig);

					//设置界面显示，动态修改配屏模式，控制功能可见性
					_ledScreenConfig.isRefreshForm = true;
				}

				// Runs for both the restored and the newly set-up form, so the quick-config button
				// is hidden either way.
				_ledScreenConfig.SetQuickConfigButtonVisible(false);

				Application.DoEvents();
				CloseProcessForm();
				return;
			}
		}

		/// <summary>
		/// Reads sender and scan-board capabilities for _selectedPortName into ComPortData.Instance
		/// and the CommonGlobal and QuateRel.Global flags. Any exception is logged, and the steps
		/// after the failing one are skipped.
		/// </summary>
		private void DeviceInfoOperate()
		{
			//获取扫描板及其他功能信息成功与否标志位
			bool getScanBoardInfoFlag = false;
			global::LCT.Utils.Models.ScanBoardPositionNew scanBoardPosition = new global::LCT.Utils.Models.ScanBoardPositionNew();
			try
			{
				//设置为2百万,一个机箱一个机箱的读取信息
				CommonGlobal.TwoMillionMode = CurWorkMode.ArchitectureMode;
				DeviceConfigManager deviceConfig = new DeviceConfigManager(this._selectedPortName, this._proxy);

				// Position is read only after the sender link succeeds. ResetDeviceState runs
				// whether or not either read succeeded.
				getScanBoardInfoFlag = deviceConfig.ReadSenderLink();

				if(getScanBoardInfoFlag)
				{
					getScanBoardInfoFlag = deviceConfig.GetSBPosition(out scanBoardPosition);
				}
				deviceConfig.ResetDeviceState();

				if (getScanBoardInfoFlag)
				{
					ScanBoardVersionManager versionManager = new ScanBoardVersionManager();

					scanBoardCardVer = versionManager.GetScanBoardCardVer(_proxy, scanBoardPosition);

					// With a known position, versions and scan functions are read, and config 02
					// is read only if the function read succeeds. Without a position, the function
					// read is called with the flag set to true instead.
					if (deviceConfig.ReadScanBoardFunction(scanBoardPosition, false))
					{
						deviceConfig.ReadScanBoardConfig02(scanBoardPosition);
					}
				}
				else
				{
					deviceConfig.ReadScanBoardFunction(scanBoardPosition,true);
				}

                // These dictionary lookups throw if a function key is absent. The catch then logs
                // the error, and NCP status and sender functions are not read.
                CommonGlobal.IsSupportTwoMillionScan = ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.TwoencodeOneDecode_Scan];

				CommonGlobal.IsSupportScanCBB = ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.F0060_UnifiedScaningCBB];

                CommonGlobal.IsSupportChipAutoRate = ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.ChipAutomaticRate];

                CommonGlobal.IsSupportTBS6330 = ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.TBS6330];

				// The NCP status is read only when both the position and the scan-function reads
				// succeeded. Otherwise the scan-board tab is hidden.
				if (getScanBoardInfoFlag && ComPortData.Instance.ScanBoardInfo.ScanFuncSuccess)
				{
					GetNcpStatus(scanBoardPosition);
				}
				else
				{
					_curScanBdState = ScanBdShowType.Hidden;
				}

				//发送卡功能获取
				NSCardType nSCardType = CustomTransform.ModelIdToNSCarType((int)this._proxy.EquipmentTable[_selectedPortName].ModuleID);

				GetSendersFun(deviceConfig, nSCardType, scanBoardPosition);

				// Runs after GetSendersFun, so a virtual system type forces virtual-screen support
				// on even if the sender reported it as unsupported.
				if (QuateRel.Global.G_SystemType == SystemType.Virtual)//虚拟屏幕只在系控才支持
				{
                    QuateRel.Global.isSupportVirtualScreen = true;
				}

                // 获取发送卡的配置方式（单双绞口）
                GetSenderMode(nSCardType);
			}
			catch (Exception ex)
			{
				SystemLogCtrl.Error("DeviceInfoOperate:" + ex.ToString());
			}
		}


		/// <summary>
		/// Reads sender functions, then derives the virtual-screen and two-million flags from them.
		/// Nothing is updated if SenderFunctionSuccess is false.
		/// </summary>
		private void GetSendersFun(DeviceConfigManager deviceConfig, NSCardType nSCardType, global::LCT.Utils.Models.ScanBoardPositionNew scanBoardPosition)
		{
			switch (nSCardType)
			{
				//是发送卡时才读取发送卡信息
				case NSCardType.MCTRL_R5:
				// These three models read functions for every sender on the port, using the
				// equipment list count. Other types read a single sender through the scan-board
				// position.
				case NSCardType.MCTR_5:
				case NSCardType.MRV208:
					deviceConfig.ReadSendersFunction(this._selectedPortName, this._proxy.EquipmentTable[_selectedPortName].EquipmentInfoList.Count);
					break;
				default:
					deviceConfig.ReadSenderFunction(scanBoardPosition);
					break;
			}

			if (ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionSuccess)
			{
                QuateRel.Global.isSupportVirtualScreen =
					ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic[
						HardwareFunctionManager.Mode.SendFunction.isSupportVirtual];
				//判断是否支持 200w 发送卡
                CommonGlobal.IsSupportTwoMillionSend = ComPortData.Instance.ScanBoardInfo.SenderInfo.SenderFunctionDic[HardwareFunctionManager.Mode.SendFunction.IsSupport_2Mpixels];

				//获取发送卡的2百万工作模式
				if (CommonGlobal.IsSupportTwoMillionSend)
				{
					// Queries the sender's two-million work mode and stores it globally, replacing
					// the ArchitectureMode set in DeviceInfoOperate.
					TwoMillionContext twoMillionBLL = new TwoMillionContext(this._proxy, this._selectedPortName);
					CurWorkMode mode;
					twoMillionBLL.GetSendWorkMode(out mode);
					CommonGlobal.TwoMillionMode = mode;
				}
			}
		}

		private void GetNcpStatus(global::LCT.Utils.Models.ScanBoardPositionNew scanBoardPosition)
		{
			//支持0064命令
			if (ComPortData.Instance.ScanBoardInfo.ScanFunctionDic[HardwareFunctionManager.Mode.ScanFunction.ScanGetPara])
			{
				// When the scan board supports the parameter-read function, the tab is shown
				// directly. Otherwise the state is requested from the scanner at the given
				// position.
				_curScanBdState = ScanBdShowType.Show;
			}
			else
			{
				_readFromScannerForNcp = new DataFromScannerForNcp(this._proxy, _selectedPortName);
				//当前显示模式
				_curScanBdState = _readFromScannerForNcp.GetScanBdStateByPostion(scanBoardPosition);
			}
		}

        /// <summary>
        /// 获取发送卡的配置方式
        /// </summary>
        /// <param name="nSCardType">发送卡型号</param>
        private void GetSenderMode(NSCardType nSCardType)
        {
            // Clearing first means a non-MCTRL300 card or an unknown port leaves SenderMode_H
            // empty.
            SenderMode_H.Clear();
            bool isContains = this._proxy.EquipmentTable.ContainsKey(this._selectedPortName);
            if (nSCardType != NSCardType.MCTRL300 || !isContains){ return;}
            Dictionary<int, int> senderModeDic = new Dictionary<int, int>();
            global::LCT.Utils.Models.ScanBoardPositionNew boardPosition = new global::LCT.Utils.Models.ScanBoardPositionNew();
            boardPosition.SelectedPortName = _selectedPortName;
            for (int i = 0; i < this._proxy.EquipmentTable[this._selectedPortName].EquipmentInfoList.Count; i++)
            {
                boardPosition.SenderIndex = i;
                // Reads one byte per sender index. A first byte of 0xaa maps to 32, and anything
                // else maps to 16. For example, two senders answering 0xaa and 0x00 give {0:32,
                // 1:16}.
                byte[] bMode = MarsDataSend.ReceiveCommandBySender(this._proxy, boardPosition, 0x020001DA, "SenderMasterMode", 1);
                // 保证一直有值
                int mode = 16;
                if (bMode[0] == 0xaa) { mode = 32;}
                senderModeDic.Add(i, mode);
			}
            // Replaces the table as a whole only after every sender has been read, so no
            // half-built table is exposed.
            SenderMode_H = senderModeDic;
        }


		private void UserDefinedInit()
		{
			// Invoke runs the menu rebuild on the UI thread and blocks the caller until it
			// finishes.
			this.Invoke(new Action(() =>
			{
				// The user-defined folder is created when missing, so the file listing below
				// always has a directory to read.
				if (!Directory.Exists(LctConst.User_Defined))
				{
					Directory.CreateDirectory(LctConst.User_Defined);
				}
				List<string> lstPath = new List<string>();
				SelveTra.Helper.FileHelper.GetPathFiles(LctConst.User_Defined, ref lstPath);
				//目录中有文件存在，并且文件不为空的才生成菜单项
				if (lstPath != null && lstPath.Count > 0)
				{
					if (this.ToolStripMenuItem_Information != null)
					{
						this.ToolStripMenuItem_Information.Visible = true;
						this.ToolStripMenuItem_Information.DropDownItems.Clear();
						//去配置文件中查看读取时最大时限制
						int maxSize = -1;
						try
						{
							// The item limit comes from the UserDefinedMaxCount setting. A missing
							// or non-numeric value falls back to 10, and a value of 0 or less adds
							// no items.
							maxSize = int.Parse(SelveTra.Config.Config.GetSetting("UserDefinedMaxCount"));
						}
						catch
						{
							maxSize = 10;
						}

						// DropDownItems was cleared just above, so this check compares 0 against
						// maxSize. The loop stops once maxSize files have a menu item.
						if (this.ToolStripMenuItem_Information.DropDownItems.Count < maxSize)
						{
							foreach (string path in lstPath)
							{
								if (this.ToolStripMenuItem_Information.DropDownItems.Count >= maxSize)
								{
									break;
								}
								string name = Path.GetFileNameWithoutExtension(path);
								ToolStripMenuItem item = new ToolStripMenuItem();
								item.Name = item.Text = name;
								// Each item's Tag holds the file's full path and its text is the
								// file name without extension. UserDefineClick receives both.
								item.Tag = path;
								item.Width = 120;
								item.Click += new EventHandler(UserDefineClick);
								this.ToolStripMenuItem_Information.DropDownItems.Add(item);
							}
						}
					}
					else
					{
						MessageBox.Show("自定义指令菜单【ToolStripMenuItem_Information】不存在！");
					}
				}
				else
				{
					// With no files, the menu is hidden and emptied, so items from earlier runs
					// are removed.
					this.ToolStripMenuItem_Information.Visible = false;
					this.ToolStripMenuItem_Information.DropDownItems.Clear();
				}
			}));
		}
	}
}
