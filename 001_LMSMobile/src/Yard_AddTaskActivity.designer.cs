using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using LMSMobile.Classes;
using LMSShared.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LMSMobile
{
	[Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class Yard_AddTaskActivity : AppCompatActivity
	{
		private DrawerLayout drawerLayout;
		private Spinner cmbTaskType;
		private EditText txtScan;
		private EditText txtrowname;
		private bool _Scanned;
		private int TaskType;
		private Sound sound;
		private CustomToast CustomToast;
		private ListView lstloginfo;
		private int? CurrentRowID;
		private int? TaskNumber;
		private int? _OrderID;
		private Spinner toyard;
		private Spinner torow;
		private Button AddTask;
		private Button btnNewRow;
		private ProgressBar pgbar;
		private TextView lbltoyard;
		private TextView lbltorow;
		private TextView lbltonewrow;

		private string NewRowName = "";
		private LogSearchResult _log = new LogSearchResult();
		private GetBTTasks task = new GetBTTasks();
		private int? NewRowID = 0;
		private UserLocation userdata = MainActivity.CurrentUser.UserLocations
			.Where(l => l.ID == MainActivity.CurrentUser.LastLocationId.Value)
			.FirstOrDefault();
		private List<Yard> yards = new List<Yard>();
		private List<CustomList> blst = new List<CustomList>();

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(2131493081);
			drawerLayout = FindViewById<DrawerLayout>(2131296544);
			new CommonHeader(this, GetString(2131886162), drawerLayout, false, false);
			cmbTaskType = FindViewById<Spinner>(2131296492);
			toyard = FindViewById<Spinner>(2131296493);
			torow = FindViewById<Spinner>(2131296491);

			var taskTypes = new List<CustomList>
			{
				new CustomList { ID = 2, Displaydata = new[] { GetString(2131886643) }, ItemType = CustomList.ListType.ScanMode },
				new CustomList { ID = 3, Displaydata = new[] { GetString(2131886201) }, ItemType = CustomList.ListType.ScanMode }
			};
			cmbTaskType.Adapter = new LstAdapter(this, taskTypes);

			Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
			txtrowname = FindViewById<EditText>(2131297144);
			txtScan = FindViewById<EditText>(2131297117);
			txtScan.KeyPress += TxtScan_KeyPress;
			lstloginfo = FindViewById<ListView>(2131296807);
			AddTask = FindViewById<Button>(2131296401);
			btnNewRow = FindViewById<Button>(2131296385);
			toyard.ItemSelected += Toyard_ItemSelected;
			pgbar = FindViewById<ProgressBar>(2131296935);
			cmbTaskType.ItemSelected += CmbTaskType_ItemSelected;
			lbltoyard = FindViewById<TextView>(2131296754);
			lbltorow = FindViewById<TextView>(2131296753);
			lbltonewrow = FindViewById<TextView>(2131296752);
		}

		private void CmbTaskType_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var selected = cmbTaskType.SelectedItem as CustomList;
			if (selected != null)
			{
				TaskType = selected.ID;
				_log = new LogSearchResult();
				task = new GetBTTasks();
				lstloginfo.Adapter = null;
				if (TaskType == 3)
				{
					toyard.Adapter = null;
					torow.Adapter = null;
				}
				txtrowname.Visibility = ViewStates.Gone;
				lbltonewrow.Visibility = ViewStates.Gone;
				btnNewRow.Visibility = ViewStates.Gone;
				lbltoyard.Visibility = ViewStates.Gone;
				lbltorow.Visibility = ViewStates.Gone;
				toyard.Visibility = ViewStates.Gone;
				torow.Visibility = ViewStates.Gone;
				AddTask.Visibility = ViewStates.Gone;
			}
		}

		private async void Toyard_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			var yard = toyard.SelectedItem as CustomList;
			if (yard != null && yard.ID > 0)
			{
				List<Row> rows = await WebService.GetRowsMobile(yard.ID);
				string linkedSpecs = yards
					.Where(y => y.ID == yard.ID && !string.IsNullOrWhiteSpace(y.LinkedLogspecs))
					.Select(y => y.LinkedLogspecs)
					.FirstOrDefault();

				var lspecstring = new List<string> { _log.LogSpecificationID.ToString() };
				if (!string.IsNullOrWhiteSpace(linkedSpecs))
				{
					string[] specs = linkedSpecs.Split(',');
					if (specs.Any(ls => int.Parse(ls) == _log.LogSpecificationID))
					{
						lspecstring.AddRange(specs);
					}
				}

				List<Row> matchingRows = rows
					.Where(r => lspecstring.Any(lss => int.Parse(lss) == r.LogSpecificationID))
					.ToList();

				var rowList = new List<CustomList>
				{
					new CustomList { ID = 0, Displaydata = new[] { GetString(2131886282) }, ItemType = CustomList.ListType.ScanMode }
				};
				foreach (Row row in matchingRows.OrderBy(r => r.RowName))
				{
					rowList.Add(new CustomList { ID = row.ID.Value, Displaydata = new[] { row.RowName }, ItemType = CustomList.ListType.ScanMode });
				}
				torow.Adapter = new LstAdapter(this, rowList);
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			sound = new Sound();
			CustomToast = new CustomToast();
		}

		private void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
		{
			e.Handled = false;
			if (!string.IsNullOrWhiteSpace(txtScan.Text) && e.KeyCode == Keycode.Enter && !_Scanned)
			{
				ScanComplete();
			}
		}

		private void ScanComplete()
		{
			if (!string.IsNullOrWhiteSpace(txtScan.Text) && !_Scanned)
			{
				_Scanned = true;
				string scanned = txtScan.Text.Replace(" ", "");
				scanned = scanned.ToUpper();
				txtScan.Text = scanned;
				ValidateTicket();
				var imm = (InputMethodManager)GetSystemService(InputMethodService);
				imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
			}
		}

		private string LogSpecText()
		{
			return _log.Species + ":" + _log.Grade + ":" + _log.SaleLength + "/" + _log.CutLength + ":" + _log.Treatment;
		}

		private async void ValidateTicket()
		{
			try
			{
				pgbar.Visibility = ViewStates.Visible;
				NewRowName = "";
				string brcode = txtScan.Text.Trim().ToUpper();
				var selected = cmbTaskType.SelectedItem as CustomList;
				if (selected != null)
				{
					TaskType = selected.ID;
					if (brcode == "NN" && TaskType == 3)
					{
						var intent = new Intent(this, typeof(Yard_BackTallyBaseDataActivity));
						StartActivity(intent);
						OverridePendingTransition(2131623936, 2131623937);
						Finish();
						pgbar.Visibility = ViewStates.Gone;
						return;
					}

					JObject result = await WebService.LookuplogForBTPO(brcode, TaskType);
					txtScan.Text = "";
					if (result != null)
					{
						foreach (KeyValuePair<string, JToken> item in result)
						{
							switch (item.Key.ToLower())
							{
								case "log":
									_log = JsonConvert.DeserializeObject<LogSearchResult>(item.Value.ToString());
									break;
								case "bttask":
									task = JsonConvert.DeserializeObject<GetBTTasks>(item.Value.ToString());
									break;
							}
						}

						if (_log != null)
						{
							switch (_log.StatusID)
							{
								case 1:
									sound.PlayCustomSound(Sound.Type.Error);
									CustomToast.DispatchNotification(this, GetString(2131886417), Sound.Type.Error);
									break;
								case 2:
									if (_log.RowID > 0)
									{
										if (TaskType == 2)
										{
											if (!_log.Locked.GetValueOrDefault())
											{
												toyard.Visibility = ViewStates.Visible;
												torow.Visibility = ViewStates.Visible;
												lbltoyard.Visibility = ViewStates.Visible;
												lbltorow.Visibility = ViewStates.Visible;
												txtrowname.Visibility = ViewStates.Gone;
												lbltonewrow.Visibility = ViewStates.Gone;
												btnNewRow.Visibility = ViewStates.Gone;

												var info = new List<CustomList>
												{
													new CustomList { ID = 1, Displaydata = new[] { GetString(2131886751) + ":", brcode }, ItemType = CustomList.ListType.LogLookup },
													new CustomList { ID = 2, Displaydata = new[] { GetString(2131886799) + ":", _log.YardName }, ItemType = CustomList.ListType.LogLookup },
													new CustomList { ID = 3, Displaydata = new[] { GetString(2131886429) + ":", LogSpecText() }, ItemType = CustomList.ListType.LogLookup },
													new CustomList { ID = 4, Displaydata = new[] { GetString(2131886183) + ":", _log.RowName ?? "" }, ItemType = CustomList.ListType.LogLookup },
													new CustomList { ID = 4, Displaydata = new[] { GetString(2131886392) + ":", _log.JobNumber }, ItemType = CustomList.ListType.LogLookup }
												};
												lstloginfo.Adapter = new LstAdapter(this, info);

												if (!yards.Any(y => y.LogSpecificationID == _log.LogSpecificationID))
												{
													var linkedSpecs = new List<string>();
													foreach (Yard linkedYard in yards.Where(y => !string.IsNullOrWhiteSpace(y.LinkedLogspecs)))
													{
														linkedSpecs.AddRange(linkedYard.LinkedLogspecs.Split(','));
													}
													if (!linkedSpecs.Any(ls => int.Parse(ls) == _log.LogSpecificationID))
													{
														yards = await WebService.GetYardsForLogSpec(_log.LogSpecificationID, null);
													}
												}

												var yardList = new List<CustomList>
												{
													new CustomList { ID = -1, Displaydata = new[] { "-" + GetString(2131886721) + "-" }, ItemType = CustomList.ListType.ScanMode }
												};
												foreach (Yard yardItem in yards.OrderBy(y => y.YardName))
												{
													if (!yardList.Any(y => y.ID == yardItem.ID))
													{
														yardList.Add(new CustomList { ID = yardItem.ID.Value, Displaydata = new[] { yardItem.YardName }, ItemType = CustomList.ListType.ScanMode });
													}
												}
												toyard.Adapter = new LstAdapter(this, yardList);
												AddTask.Visibility = ViewStates.Visible;
												AddTask.Text = GetString(2131886162);
											}
											else
											{
												sound.PlayCustomSound(Sound.Type.Error);
												CustomToast.DispatchNotification(this, GetString(2131886678), Sound.Type.Error);
											}
										}
										else if (TaskType == 3)
										{
											if (string.IsNullOrEmpty(_log.VesselName) && !userdata.IsDepot)
											{
												CustomToast.DispatchNotification(this, GetString(2131886583), Sound.Type.Error);
												sound.PlayCustomSound(Sound.Type.Error);
												_Scanned = false;
												pgbar.Visibility = ViewStates.Gone;
												return;
											}
											toyard.Adapter = null;
											torow.Adapter = null;
											lbltoyard.Visibility = ViewStates.Gone;
											lbltorow.Visibility = ViewStates.Gone;
											toyard.Visibility = ViewStates.Gone;
											torow.Visibility = ViewStates.Gone;

											blst = new List<CustomList>
											{
												new CustomList { ID = 1, Displaydata = new[] { GetString(2131886751) + ":", brcode }, ItemType = CustomList.ListType.LogLookup }
											};
											if (!userdata.IsDepot)
											{
												blst.Add(new CustomList { ID = 2, Displaydata = new[] { GetString(2131886169) + ":", _log.VesselName }, ItemType = CustomList.ListType.LogLookup });
												_OrderID = _log.OrderID;
											}
											blst.Add(new CustomList { ID = 3, Displaydata = new[] { GetString(2131886636) + ":", _log.Principal }, ItemType = CustomList.ListType.LogLookup });
											blst.Add(new CustomList { ID = 4, Displaydata = new[] { GetString(2131886429) + ":", LogSpecText() }, ItemType = CustomList.ListType.LogLookup });
											blst.Add(new CustomList { ID = 5, Displaydata = new[] { GetString(2131886183) + ":", _log.RowName }, ItemType = CustomList.ListType.LogLookup });

											if (task != null && task.ID > 0)
											{
												TaskNumber = task.ID;
												NewRowName = task.RowName;
												NewRowID = task.TargetRowID;
												AddTask.Visibility = ViewStates.Visible;
												AddTask.Text = GetString(2131886639);
												btnNewRow.Visibility = ViewStates.Gone;
											}
											else
											{
												NewRowName = _log.RowName + "-BT";
												NewRowID = 5;
												btnNewRow.Visibility = ViewStates.Visible;
												AddTask.Visibility = ViewStates.Visible;
												AddTask.Text = GetString(2131886162);
											}
											CurrentRowID = _log.RowID;
											blst.Add(new CustomList { ID = 6, Displaydata = new[] { GetString(2131886757) + ":", NewRowName }, ItemType = CustomList.ListType.LogLookup });
											lstloginfo.Adapter = new LstAdapter(this, blst);
										}
										sound.PlayCustomSound(Sound.Type.Success);
									}
									else
									{
										sound.PlayCustomSound(Sound.Type.Error);
										CustomToast.DispatchNotification(this, GetString(2131886701), Sound.Type.Error);
									}
									break;
								case 3:
									sound.PlayCustomSound(Sound.Type.Error);
									CustomToast.DispatchNotification(this, GetString(2131886411) + " " + GetString(2131886297), Sound.Type.Error);
									break;
								default:
									sound.PlayCustomSound(Sound.Type.Error);
									break;
							}
						}
						else
						{
							CustomToast.DispatchNotification(this, GetString(2131886411) + " " + GetString(2131886311), Sound.Type.Error);
							sound.PlayCustomSound(Sound.Type.Error);
						}
					}
					_Scanned = false;
				}
			}
			catch
			{
				_Scanned = false;
			}
			pgbar.Visibility = ViewStates.Gone;
		}

		[Java.Interop.Export("btnChangeTargetRowClicked")]
		public void btnChangeTargetRowClicked(View v)
		{
			if (btnNewRow.Text.ToUpper() == GetString(2131886230).ToUpper())
			{
				txtrowname.Visibility = ViewStates.Visible;
				lbltonewrow.Visibility = ViewStates.Visible;
				lbltonewrow.Text = _log.Species + _log.Grade + _log.Treatment + (_log.SaleLength * 10f).ToString() + "-" + DateTime.Now.Date.ToString("ddMMyy") + "-BT";
				btnNewRow.Text = GetString(2131886685);
				return;
			}
			if (!string.IsNullOrWhiteSpace(txtrowname.Text))
			{
				NewRowName = txtrowname.Text.Trim().ToUpper() + "-" + lbltonewrow.Text;
				foreach (CustomList item in blst)
				{
					if (item.ID == 6)
					{
						item.Displaydata[1] = NewRowName;
					}
				}
				txtrowname.Visibility = ViewStates.Gone;
				lbltonewrow.Visibility = ViewStates.Gone;
				lstloginfo.Adapter = null;
				lstloginfo.Adapter = new LstAdapter(this, blst);
				btnNewRow.Text = GetString(2131886230);
				return;
			}
			sound.PlayCustomSound(Sound.Type.Error);
			CustomToast.DispatchNotification(this, GetString(2131886321), Sound.Type.Error);
		}

		[Java.Interop.Export("btnProceedClicked")]
		public async void btnProceedClicked(View v)
		{
			try
			{
				pgbar.Visibility = ViewStates.Visible;
				AddTask.Enabled = false;
				string action = AddTask.Text.ToLower();
				if (action == GetString(2131886162).ToLower())
				{
					switch (TaskType)
					{
						case 2:
							if (toyard.SelectedItemId > 0L && _log != null)
							{
								if (torow.SelectedItemId == 0L)
								{
									NewRowName = Guid.NewGuid().ToString() + "-" + _log.Species + _log.Grade + _log.Treatment + (_log.SaleLength * 10f).ToString() + "-" + DateTime.Now.Date.ToString("ddMMyy");
								}
								else
								{
									NewRowName = "";
								}
								var selectedRow = torow.SelectedItem as CustomList;
								var selectedYard = toyard.SelectedItem as CustomList;
								if (selectedYard == null || selectedYard.ID < 1)
								{
									pgbar.Visibility = ViewStates.Gone;
									AddTask.Enabled = true;
									CustomToast.DispatchNotification(this, GetString(2131886784), Sound.Type.Error);
									return;
								}
								NewRowID = !string.IsNullOrEmpty(NewRowName) ? 0 : selectedRow.ID;
								_log.YardID = selectedYard.ID;
							}
							break;
						case 3:
							NewRowID = 0;
							break;
					}

					int rslt = 0;
					JObject response = await WebService.AddBTOrPullOutTask(TaskType, _log.RowID, NewRowID, _log.YardID, _log.LogSpecificationID, NewRowName, _OrderID);
					foreach (KeyValuePair<string, JToken> item in response)
					{
						switch (item.Key.ToLower())
						{
							case "result":
								if (item.Value != null)
								{
									rslt = (int)item.Value;
								}
								break;
							case "id":
								if (item.Value != null)
								{
									TaskNumber = (int?)item.Value;
								}
								break;
							case "targetrowid":
								if (item.Value != null)
								{
									NewRowID = (int?)item.Value;
								}
								break;
							case "newrowname":
								if (item.Value != null)
								{
									NewRowName = item.Value.ToString();
								}
								break;
						}
					}

					if (rslt == 0)
					{
						btnNewRow.Visibility = ViewStates.Gone;
						CustomToast.DispatchNotification(this, string.Format("{0} {1} {2}", GetString(2131886745), TaskNumber, GetString(2131886287)), Sound.Type.Success);
						AddTask.Text = GetString(2131886639);
						sound.PlayCustomSound(Sound.Type.Success);
					}
					else if (rslt == 102307)
					{
						sound.PlayCustomSound(Sound.Type.Warning);
						CustomToast.DispatchNotification(this, string.Format("{0} {1} {2} {3}", GetString(2131886745), TaskNumber, GetString(2131886170), GetString(2131886287)), Sound.Type.Warning);
						AddTask.Text = GetString(2131886639);
					}
					else if (rslt == 2304)
					{
						sound.PlayCustomSound(Sound.Type.Error);
						CustomToast.DispatchNotification(this, GetString(2131886579), Sound.Type.Error);
					}
					else
					{
						sound.PlayCustomSound(Sound.Type.Error);
						CustomToast.DispatchNotification(this, string.Format("{0} {1}", rslt, GetString(2131886325)), Sound.Type.Error);
					}
				}
				else if (action == GetString(2131886639).ToLower())
				{
					if (TaskNumber > 0)
					{
						var updateTask = new TaskModel
						{
							ID = TaskNumber,
							TaskTypeID = TaskType,
							StartDate = DateTime.UtcNow,
							ChangeTypeID = 8
						};
						await WebService.UpdateTask(updateTask);
						if (TaskType == 2)
						{
							JObject data = JObject.FromObject(new { TaskID = TaskNumber, CurrentRowID = _log.RowID, NewRowID = NewRowID.Value });
							var intent = new Intent(this, typeof(Yard_PulloutActivity));
							intent.PutExtra("data", data.ToString());
							StartActivity(intent);
							Finish();
						}
						else if (TaskType == 3)
						{
							Yard_BacktallyActivity.TargetRowID = NewRowID.Value;
							Yard_BacktallyActivity.TaskID = TaskNumber.Value;
							int pieces = 0;
							if (updateTask != null)
							{
								pieces = updateTask.Pieces.GetValueOrDefault();
							}
							JObject data = JObject.FromObject(new { CurrentRowID = CurrentRowID, LogSpecificationID = _log.LogSpecificationID, NewRowName = NewRowName, Pieces = pieces });
							var intent = new Intent(this, typeof(Yard_BacktallyActivity));
							intent.PutExtra("data", data.ToString());
							StartActivity(intent);
							Finish();
						}
					}
				}
			}
			catch (Exception ex)
			{
				CustomToast.DispatchNotification(this, ex.Message, Sound.Type.Error);
			}
			AddTask.Enabled = true;
			pgbar.Visibility = ViewStates.Gone;
		}

		[Java.Interop.Export("Scan")]
		public void Scan(View v)
		{
			var intent = new Intent(this, typeof(LMSMobile.ScaleManagement.Scale_ScannerActivity));
			StartActivityForResult(intent, 0);
		}

		protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			if (resultCode == Result.Ok)
			{
				string scanned = data.GetStringExtra("QRString");
				txtScan.Text = scanned.Replace(" ", "").ToUpper();
				ScanComplete();
			}
		}

		public override void OnBackPressed()
		{
			if (drawerLayout.IsDrawerOpen(AndroidX.Core.View.GravityCompat.Start))
			{
				drawerLayout.CloseDrawer(AndroidX.Core.View.GravityCompat.Start);
				return;
			}
			base.OnBackPressed();
		}
	}
}
