/*
 * Shows the yard tasks of task types 1, 2, 3 and 9, newest first, and lets the user open or close
 * each one. Each time the screen resumes, OnResume fetches tasks from WebService, rebuilds the
 * public taskList and calls BindData, which attaches a fresh MyAdapter. The adapter reads the
 * activity's taskList directly, so the list is state shared by the activity and every row handler.
 * Each row stores its task ID in the buttons' Tag, and the click handlers use that ID to find the
 * task again. Tapping the name opens a screen chosen by task type, and the close button sends an
 * update and removes the row if the update succeeds.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Tubb.Smrv;
using LMSShared.Model;
using AndroidX.AppCompat.App;
using LMSMobile.Classes;
using Newtonsoft.Json.Linq;
using Java.Interop;
using AndroidX.DrawerLayout.Widget;
using System.Collections.Generic;
using System.Linq;
using AndroidX.ViewPager.Widget;
using AndroidX.Fragment.App;
using Android.Content;

namespace LMSMobile
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class Yard_TasksActivity : AppCompatActivity
    {       

         /// <summary>
         /// Shared with the header and with OnBackPressed, which closes the drawer before leaving
         /// the screen.
         /// </summary>
         DrawerLayout drawerLayout;
        SwipeMenuRecyclerView lstmenuitem;
        /// <summary>
        /// The adapter reads this list on every count and bind. OnResume replaces it and
        /// BtnClose_Click removes items from it.
        /// </summary>
        public List<TaskModel> taskList = new List<TaskModel>();
        /// <summary>
        /// Only the layout and header are set up here. Loading happens in OnResume, so the list is
        /// fetched again whenever the user comes back from a child screen.
        /// </summary>
        protected override  void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.yard_taskslayout);          
            drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            var header = new CommonHeader(this, GetString(Resource.String.Yard_Menu_Title_SeeTasks), drawerLayout, false, false);
        }

        /// <summary>
        /// The spinner stays up while the fetch is awaited. If the service returns null, taskList
        /// and the adapter are left unchanged and only the spinner is hidden.
        /// </summary>
        protected async override  void OnResume()
        {
            base.OnResume();
            lstmenuitem = FindViewById<SwipeMenuRecyclerView>(Resource.Id.lstmenuitem);
            var Verbar = FindViewById<ProgressBar>(Resource.Id.progressbar);
            Verbar.Visibility = ViewStates.Visible;
            var tasks = await WebService.GetTasks();
            if (tasks != null)
            {
                // Only these four task types are listed. They are also the types that get a
                // FullName prefix below and, apart from type 9, a case in the tap switch.
                var filteredTasks = tasks.Where(d => d.TaskTypeID == 1 || d.TaskTypeID == 2 || d.TaskTypeID == 3 || d.TaskTypeID == 9).ToList();

                // A new list, so that repeated resumes do not append the same tasks again.
                taskList = new List<TaskModel>();
                foreach (var i in filteredTasks.OrderByDescending(t => t.ID))
                {
                    int RowNameLength = 0;

                    // A null or blank row name becomes empty, so the IndexOf and Substring calls
                    // below do not fail.
                    if (string.IsNullOrWhiteSpace(i.RowName))
                        i.RowName = "";
                    // The row name is cut at its first hyphen, but only when the hyphen is past
                    // index 0. For example, "A12-3" gives IndexOf 3 and becomes "A12", while "-5"
                    // and "A12" are kept whole.
                    if (i.RowName.IndexOf("-") > 0)
                        RowNameLength = i.RowName.IndexOf("-");
                    else
                        RowNameLength = i.RowName.Length;

                    // Pieces is filled from LogCount. The back-tally case later sends Pieces as
                    // its piece count.
                    var New = new TaskModel
                    {
                        ID = i.ID,
                        
                        RowName = i.RowName.Substring(0,
RowNameLength),
                        TaskTypeID = i.TaskTypeID,
                        StartDate = i.StartDate,
                        CloseDate = i.CloseDate,
                        LocationID = i.LocationID,
                        LogCount = i.LogCount,
                        OrderID = i.OrderID,
                        RowID = i.RowID,
                        TargetRowID = i.TargetRowID,
                        TargetLogSpecId = i.TargetLogSpecId,
                        TargetRow = i.TargetRow,
                        Pieces = i.LogCount
                    };
                    // The label is the ID, a code for the task type, and the shortened row name.
                    // For example, ID 57 of type 2 with row "B4-1" becomes "57 PO-B4".
                    if (i.TaskTypeID == 1) { New.FullName = (i.ID.ToString() + " DC-" + New.RowName); }
                    if (i.TaskTypeID == 2) { New.FullName = (i.ID.ToString() + " PO-" + New.RowName); }
                    if (i.TaskTypeID == 3) { New.FullName = (i.ID.ToString() + " BT-" + New.RowName); }
                    if (i.TaskTypeID == 9) { New.FullName = (i.ID.ToString() + " CS-" + New.RowName); }

                    taskList.Add(New);
                }
                BindData();
            }
            Verbar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Each call builds a new adapter and layout manager instead of notifying the old adapter.
        /// The list is rebound after loading and after every close.
        /// </summary>
        public void BindData()
        {
            lstmenuitem.SetAdapter(new MyAdapter(this));
            lstmenuitem.SetLayoutManager(new LinearLayoutManager(this));
        }

        /// <summary>
        /// Export makes the method callable from Java under this exact name, which is the form that
        /// an onClick attribute needs.
        /// </summary>
        [Export("btnAddTaskClicked")]
        public  void btnAddTaskClicked(View v)
        {
            Intent intent = new Intent(this, typeof(Yard_AddTaskActivity));
            StartActivity(intent);
            OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);

        }
        public override void OnBackPressed()
        {

            // With the drawer open, Back only closes it, and a second Back leaves the screen.
            if (drawerLayout.IsDrawerOpen((int)GravityFlags.Start))
            {

                drawerLayout.CloseDrawer((int)GravityFlags.Start);
            }
            else
            {
                base.OnBackPressed();
            }
        }
        class MyAdapter : RecyclerView.Adapter
        {
            private readonly Yard_TasksActivity _context;

            public MyAdapter(Yard_TasksActivity context)
            {
                _context = context;
            }

            /// <summary>
            /// The count follows the activity's current list, so a removal shows once BindData
            /// rebinds.
            /// </summary>
            public override int ItemCount => _context.taskList.Count;



            /// <summary>
            /// Holders are recycled and bound many times. The handler is removed before it is
            /// added, so each button keeps one subscription and a tap runs the handler once.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var MyHolder = (MyViewHolder)holder;
                MyHolder.TaskName.Text = _context.taskList[position].FullName;
                MyHolder.btnClose.Tag = _context.taskList[position].ID;
                MyHolder.btnClose.Click -= BtnClose_Click;
                MyHolder.btnClose.Click += BtnClose_Click;
                MyHolder.TaskName.Tag = _context.taskList[position].ID;
                MyHolder.TaskName.Click -= TaskName_Click;
                MyHolder.TaskName.Click += TaskName_Click;

            }

            /// <summary>
            /// The task is found by the ID stored in the Tag, not by row position. A null result
            /// from the lookup means the tap does nothing.
            /// </summary>
            private void TaskName_Click(object sender, EventArgs e)
            {
                var TaskName = sender as Button;
                if (TaskName != null)
                {
                    int TaskId = Convert.ToInt32(TaskName.Tag);
                    var task = _context.taskList.Where(t => t.ID == TaskId).FirstOrDefault();
                    if (task != null)
                    {

                        // Types with no case below, such as 9, fall to default and do nothing on a
                        // tap.
                        switch (task.TaskTypeID)
                        {
                            case 2:
                                // The pullout screen gets a JSON string under "data" with the task
                                // ID, the current row and the target row.
                                var po = new { TaskID = (int?)task.ID, CurrentRowID = task.RowID, NewRowID = task.TargetRowID };
                                JObject objpo = JObject.FromObject(po);
                                Intent intpo = new Intent(_context, typeof(Yard_PulloutActivity));

                                intpo.PutExtra("data", objpo.ToString());

                                _context.StartActivity(intpo);
                                _context.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                                break;
                            case 3:
                                // A back-tally task with no log spec or target row cannot open,
                                // so the tap is ignored.
                                if (!task.TargetLogSpecId.HasValue || !task.TargetRowID.HasValue)
                                    break;
                                // A missing RowID or Pieces is sent as 0. The null checks above
                                // make the two .Value reads safe to perform.
                                var bt = new
                                {
                                    CurrentRowID = task.RowID.GetValueOrDefault(),
                                    LogSpecificationID = task.TargetLogSpecId.Value,
                                    NewRowName = task.TargetRow,
                                    pieces = task.Pieces.GetValueOrDefault()
                                };
                                // The back-tally screen also gets the target row and task ID
                                // through static fields, set before it starts.
                                Yard_BacktallyActivity.TargetRowID = task.TargetRowID.Value;
                                Yard_BacktallyActivity.TaskID = task.ID.Value;
                                JObject objbt = JObject.FromObject(bt);
                                Intent intbt = new Intent(_context, typeof(Yard_BacktallyActivity));

                                intbt.PutExtra("data", objbt.ToString());

                                _context.StartActivity(intbt);
                                _context.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                                break;

                            default:
                                break;

                            // The row-confirm screen gets a string array of RowID, the shortened
                            // RowName and ID. A null RowID or ID turns into an empty string.
                            case 1:
                                Intent intdocker = new Intent(_context, typeof(Yard_DocketcheckRowconfimActivity));

                                string[] MYARR = new string[] { task.RowID.ToString(), task.RowName, task.ID.ToString() };
                                intdocker.PutExtra("data", MYARR);
                                _context.StartActivity(intdocker);
                                _context.OverridePendingTransition(Resource.Animation.fade_in, Resource.Animation.fade_out);
                                break;


                        }//switch
                    }
                }
            }



            /// <summary>
            /// The close date is set in UTC and the change type is marked as a close, then the
            /// update is sent. Only a result of 0 removes the task and rebinds. With any other
            /// result the row stays, but the in-memory task keeps its new CloseDate and
            /// ChangeTypeID.
            /// </summary>
            private async void BtnClose_Click(object sender, EventArgs e)
            {
                var btnClose = sender as Button;
                if (btnClose != null)
                {
                    int tskId = Convert.ToInt32(btnClose.Tag);
                    var task = _context.taskList.Where(t => t.ID == tskId).FirstOrDefault();
                    task.CloseDate = DateTime.UtcNow;
                    task.ChangeTypeID = (int)TaskChangeType.CloseTask;
                    var result = await WebService.UpdateTask(task);
                    if (result == 0)
                    {
                        _context.taskList.Remove(task);
                        _context.BindData();                       
                    }
                }
            }

            public override RecyclerView.ViewHolder
              OnCreateViewHolder(ViewGroup parent, int viewType)
            {

                // The view is inflated with parent for its layout params but not attached, because
                // RecyclerView attaches the row itself.
                View itemView = LayoutInflater.From
                              (_context).Inflate
                              (Resource.Layout.task_item, parent, false);

                return new MyViewHolder(itemView);
            }


        }//adapter

        /// <summary>
        /// Caches the row's two buttons so that binding does not look them up again.
        /// </summary>
        class MyViewHolder : RecyclerView.ViewHolder
        {

            public readonly Button TaskName;
            public readonly Button btnClose;
            public MyViewHolder(View itemView) : base(itemView)
            {
                TaskName = itemView.FindViewById<Button>(Resource.Id.TaskName);
                btnClose = itemView.FindViewById<Button>(Resource.Id.btnClose);



            }
        }
    }
}
