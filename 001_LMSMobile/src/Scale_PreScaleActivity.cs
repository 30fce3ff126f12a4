/*
 * Looks up a delivery docket from a scanned barcode or a typed PO number, shows its details and
 * status, and hands the docket on to the next scale screen. Pressing Enter in the scan field runs
 * validateScannedData, which uses the spinner-chosen scanMode to decide which of the two values to
 * send to the web service. The proceed button appears only when the docket has logs and its
 * StatusID is 4 or 5. The layout's exported btnProceedClicked handler serializes the held docket
 * to JSON, opens either the scale or the length check activity, and resets the form. _Scanned
 * blocks a second Enter while a lookup is still running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using AndroidX.AppCompat.App;

using Java.Interop;

using static LMSMobile.Classes.CustomList;

using AlertDialog = Android.App.AlertDialog;

namespace LMSMobile
{
	[Activity(Label = "Scale Logs", ScreenOrientation = ScreenOrientation.Landscape, Theme = "@style/AppTheme")]
	public class Scale_PreScaleActivity : Activity
	{
		#region Event Handler..

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.scale_prescale_activity);

			this.txtDocketStatus = (TextView)this.FindViewById(Resource.Id.txtDocketStatus);
			this.txtScan = (EditText)this.FindViewById(Resource.Id.txtScan);
			this.txtScan.KeyPress += TxtScan_KeyPress;
			this.btnTicket = (Button)this.FindViewById(Resource.Id.proceedBtn);
			this.pgbar = (ProgressBar)this.FindViewById(Resource.Id.jobDetailProgressBar);
			this.lstDocketInfo = (ListView)this.FindViewById(Resource.Id.lstDocketInfo);
			this.cmbScanMode = (Spinner)this.FindViewById(Resource.Id.cmbScanMode);

			// The two scan modes carry IDs 1 and 2, and 2 is the barcode entry that
			// validateScannedData checks for.
			var scanmodes = new List<Classes.CustomList>()
				{
					new Classes.CustomList(){
						ID = 1, Displaydata = new string[] {GetString(Resource.String.ScanMode_PONumber)}, ItemType = ListType.ScanMode
					},
					new Classes.CustomList(){
						ID = 2, Displaydata = new string[] {GetString(Resource.String.ScanMode_Barcode)}, ItemType = ListType.ScanMode
					}
				};

			var options = scanmodes;
			var adapter = new Classes.LstAdapter(this, options);
			this.cmbScanMode.Adapter = adapter;
			this.cmbScanMode.ItemSelected += CmbScanMode_ItemSelected;

			// The status prompt is kept here so that btnProceedClicked can restore it when it
			// resets the form.
			_DocketStatus = GetString(Resource.String.ScanDocket);

			// AdjustResize shrinks the layout while the soft keyboard is open, so the scan field
			// stays on screen.
			Window.SetSoftInputMode(SoftInput.AdjustResize);
		}

		protected override void OnStart()
		{
			base.OnStart();
			// The sound object exists only between OnStart and OnStop, which sets it back to null.
			sound = new Classes.Sound();

			try
			{
				var header = new Classes.CommonHeader(this, GetString(Resource.String.AppName_PreScale));
			}
			catch (Exception ex)
			{
				// A failure while building the header is reported by email and does not stop the
				// activity from starting.
				Classes.WebService.SendErrorEmail("Scale_PreScaleActivity OnStart", ex.Message);
			}
		}

		#endregion


		#region  PreScaleActivity Custom Methods/Events..

		private void CmbScanMode_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			if (this.cmbScanMode != null)
			{
				// The adapter's item id becomes the scan mode. validateScannedData treats 2 as a
				// barcode and any other value as a PO number.
				scanMode = (int)this.cmbScanMode.SelectedItemId;
			}
		}

		protected override void OnStop()
		{
			base.OnStop();
			sound = null;
		}

		#endregion.

		#region  Scan Data Events..

		/// <summary>
		/// Handles the KeyPress event of the txtScan control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private async void TxtScan_KeyPress(object sender, View.KeyEventArgs e)
		{
			// Leaving Handled false lets ordinary keys still reach the EditText, so typing keeps
			// working.
			e.Handled = false;

			if (e.KeyCode == Keycode.Enter && _Scanned == false)
			{
				string txtData;
				// _Scanned is set before the await, so repeated Enter presses are ignored until
				// validateScannedData clears the flag again.
				_Scanned = true;
				// Spaces are removed and the text is upper-cased, so " ab 12 " becomes "AB12". It
				// is written back because validateScannedData reads the field, not this local.
				txtData = this.txtScan.Text.Replace(" ", "");
				txtData = txtData.ToUpper();
				txtScan.Text = txtData;
				await this.validateScannedData();

				var imm = (InputMethodManager)GetSystemService(InputMethodService);
				imm.HideSoftInputFromWindow(this.CurrentFocus.WindowToken, 0);
			}
		}

		/// <summary>
		/// Validates the scanned barcode
		/// </summary>
		/// <returns></returns>
		private async Task validateScannedData()
		{
			// Blank input only clears _Scanned, so the next Enter can start a new lookup.
			if (!string.IsNullOrWhiteSpace(this.txtScan.Text))
			{
				try
				{
					string ponumber = null;
					// _Barcode is cleared on every lookup, so a PO-number scan never carries an
					// older barcode on to the length check screen.
					_Barcode = null;

					if(this.scanMode == 2)
                    {
						_Barcode = this.txtScan.Text.Trim();
					}
					else
                    {
						ponumber = this.txtScan.Text.Trim();
					}

					this.pgbar.Visibility = ViewStates.Visible;
					// Exactly one of _Barcode and ponumber is non-null here, depending on
					// scanMode.
					_docket = await Classes.WebService.GetDeliveryDocketSummaryMobile(_Barcode, ponumber);
					_Scanned = false;

					this.pgbar.Visibility = ViewStates.Gone;

					// A null docket, a null ID or an ID of zero or less is treated as not found.
					if (_docket != null && _docket.ID != null && _docket.ID > 0)
					{
						this.DocketNumber = _docket.DocketNumber;

						var ci = CultureInfo.GetCultureInfo(5129);

						// The lengths use null-conditional calls, so a missing cut or sale length
						// shows as empty text on either side of the slash.
						var infoDataList = new List<string>() {
							this.GetString(Resource.String.TruckNumber) 		+ " "+ _docket.OpID,
							this.GetString(Resource.String.Customer) 			+ ": "+ _docket.Principal,
							this.GetString(Resource.String.Town) 		+ ": "+ _docket.RowName,
							this.GetString(Resource.String.LogisticsCompany) 	+ ": "+ _docket.Carrier,
							this.GetString(Resource.String.TruckRegistration) 	+ ": "+ _docket.Truck,
							this.GetString(Resource.String.TrailerRegistration) 	+ ": "+ _docket.Trailer,
							this.GetString(Resource.String.ProductsGrades) 		+ ": "+ _docket.Species +":"+ _docket.Grade +":"+ _docket.Treatment +":"+ _docket.CutLength?.ToString(ci) +"/"+ _docket.SaleLength?.ToString(ci),
							this.GetString(Resource.String.DeliveryLogs) 		+ ": "+ _docket.LogCount,
							this.GetString(Resource.String.DeliveryStock) 		+ ": "+ _docket.StockCount
						};

						var dataAdapter = new ArrayAdapter<string>(this, Resource.Layout.scale_custdocket_list_item, infoDataList);
						this.lstDocketInfo.Adapter = dataAdapter;

						// StatusID 4 gives success feedback and 5 gives a warning; both show the
						// proceed button. Any other status hides the button and signals an error.
						if (_docket.LogCount > 0)
						{
							if (_docket.StatusID == 4 || _docket.StatusID == 5)
							{
								this.btnTicket.Visibility = ViewStates.Visible;
								if (_docket.StatusID == 4)
								{
									this.sound.PlayCustomSound(Classes.Sound.Type.Success);
									this.txtDocketStatus.Text 	= this.DocketNumber;

									customToast.DispatchNotification(this, GetString(Resource.String.DocketCompleted), Classes.Sound.Type.Success);
								}
								else
								{
									customToast.DispatchNotification(this, GetString(Resource.String.DocketPending), Classes.Sound.Type.Warning);

									this.sound.PlayCustomSound(Classes.Sound.Type.Warning);
									this.txtDocketStatus.Text 	= this.DocketNumber;
								}
							}
							else
							{
								this.btnTicket.Visibility = ViewStates.Gone;
								customToast.DispatchNotification(this, GetString(Resource.String.DocketIssue), Classes.Sound.Type.Error);

								this.sound.PlayCustomSound(Classes.Sound.Type.Error);
								this.txtDocketStatus.Text 	= this.DocketNumber;
							}
						}
						else
						{
							this.txtDocketStatus.Text 	= GetString(Resource.String.DocketIssueNoLogs);
							this.btnTicket.Visibility 	= ViewStates.Gone;
							// With no logs the button stays hidden, and the status line ends up
							// showing the scanned text.
							this.txtDocketStatus.Text 	= this.txtScan.Text;
						}
					}
					else
					{
						// A failed lookup clears the previous docket's list and hides the button,
						// so earlier results are not left on screen.
						this.lstDocketInfo.Adapter = null;
						this.btnTicket.Visibility = ViewStates.Gone;

						sound.PlayCustomSound(Classes.Sound.Type.Error);
						this.txtDocketStatus.Text = GetString(Resource.String.DocketNotFound) + " " + this.txtScan.Text;

						string barcode_or_ponumber = this.scanMode == 0?GetString(Resource.String.Barcode):GetString(Resource.String.ScanMode_Barcode);
						customToast.DispatchNotification(this, barcode_or_ponumber+" "+GetString(Resource.String.NotFound), Classes.Sound.Type.Error);
					}
				}
				catch (Exception ex)
				{
					// The exception path resets _Scanned and hides the progress bar, so the user
					// can scan again.
					customToast.DispatchNotification(this, ex.Message, Classes.Sound.Type.Error);
					this.txtDocketStatus.Text = GetString(Resource.String.DocketNotFound) + " "+ this.txtScan.Text;
					this._Scanned = false;
					this.sound.PlayCustomSound(Classes.Sound.Type.Error);
					this.pgbar.Visibility = ViewStates.Gone;
					this.btnTicket.Visibility = ViewStates.Gone;
				}
				finally
				{
					// The field is cleared whatever the outcome. The status text that uses the
					// scanned value has already been set by this point.
					this.txtScan.Text = "";
				}
			}
			else
			{
				_Scanned = false;
			}

			// Focus goes back to the scan field so the next scan lands in it.
			this.txtScan.RequestFocus();
		}


		/// <summary>
		/// Called when [click event].
		/// </summary>
		/// <param name="v">The v.</param>
		[Export("btnProceedClicked")]
		public void btnProceedClicked(View v)
		{
			try
			{

				// _docket is null after a not-found lookup, so an empty summary is put in its
				// place before it is serialized.
				if (_docket == null)
				{
					_docket = new LMSShared.Model.Docketsummary();
				}

				// A null or true ForceLengthCheckDone goes straight to scaling with diffscale
				// false. False sends the docket and scanned barcode to the length check instead.
				// The two targets read different extra keys, "data" and "docket".
				if (!_docket.ForceLengthCheckDone.HasValue || _docket.ForceLengthCheckDone == true)
				{
					var data = Newtonsoft.Json.Linq.JObject.FromObject(new { docket = _docket, diffscale = false});
					var intent = new Intent(this, typeof(Scale_ScaleActivity));
					intent.PutExtra("data", data.ToString());

					this.StartActivity(intent);
					this.OverridePendingTransition(Resource.Animation.anim_rightinright, Resource.Animation.anim_leftoutleftout);
				}
				else
				{
					var data = Newtonsoft.Json.Linq.JObject.FromObject(new { docket = _docket, scannedBarcode = _Barcode, ForceLengthCheck = true });
					var intent = new Intent(this, typeof(Scale_LengthCheckActivity));
					intent.PutExtra("docket", data.ToString());
					this.StartActivity(intent);
					this.OverridePendingTransition(Resource.Animation.anim_rightinright, Resource.Animation.anim_leftoutleftout);
				}

				// After navigating, the screen goes back to its initial prompt. _docket itself is
				// left holding the last docket.
				this.txtDocketStatus.Text = this._DocketStatus;
				this.txtScan.Text = "";
				this.btnTicket.Visibility = ViewStates.Gone;
				this.lstDocketInfo.Adapter = null;
				this._Barcode = "";
				this._Scanned = false;
				this.txtDocketStatus.SetBackgroundColor(Color.Transparent);
			}
			catch (Exception ex)
			{
				customToast.DispatchNotification(this, ex.Message, Classes.Sound.Type.Error);
			}
		}

		#endregion

		#region Declaraions and Instances

		private string DocketNumber;

		/// <summary>
		/// This holds the last lookup result; it is null after a not-found lookup and is read by
		/// btnProceedClicked.
		/// </summary>
		private LMSShared.Model.Docketsummary _docket = new LMSShared.Model.Docketsummary();
		/// <summary>
		/// This is true from the Enter press until validateScannedData finishes, or until the form
		/// is reset.
		/// </summary>
		private bool _Scanned;
		private string _DocketStatus = "";
		/// <summary>
		/// This holds the barcode sent in the last lookup and is passed to the length check screen.
		/// </summary>
		private string _Barcode = "";
		private TextView txtDocketStatus;
		private EditText txtScan;
		private Button btnTicket;
		private ProgressBar pgbar;
		private ListView lstDocketInfo;
		private Classes.Sound sound;
		private Spinner cmbScanMode;
		private Classes.CustomToast customToast = new Classes.CustomToast();

		/// <summary>
		/// The value starts at 1, the PO-number mode, until the spinner's selection event
		/// overwrites it.
		/// </summary>
		private int scanMode = 1;

		#endregion
	}
}
