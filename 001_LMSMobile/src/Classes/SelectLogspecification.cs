/*
 * Builds an Android form of six linked spinners (principal, species, grade, length, treatment,
 * unit of measure) and turns the user's choices into one log specification in lspec. Every
 * constructor goes through BuildLogspecification, which builds the views, wires each spinner's
 * ItemSelected handler and calls createPPLdropdown to fill the principal list. Each handler
 * filters the shared _LogSpecs list by the choices above it and rebuilds the next spinner's
 * adapter, so a selection at one level fills the level below. Each list starts with a placeholder
 * row whose ID is -1, and handlers treat an ID of 0 or less as nothing chosen. When a previous
 * spec is supplied, each level preselects its matching row, and that selection drives the next
 * level.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Content;
using System.Linq;
using static Android.Views.View;
using Android.Views;
using JavaObject = Java.Lang.Object;
using System.Timers;
using LMSShared.Model;

namespace LMSMobile.Classes
{
    public class SelectLogspecification
    {
        /// <summary>
        /// Root view holding every label and spinner; callers add it to their own screen.
        /// </summary>
        public LinearLayout masterlayout;
        Android.Content.Context _context;
        /// <summary>
        /// Specs that every handler filters. It is replaced on each principal choice when there is
        /// no order, and loaded once in createPPLdropdown when there is one.
        /// </summary>
        private List<LogSpecificationForMobile> _LogSpecs = new List<LogSpecificationForMobile>();
        private Spinner cmbPrincipal;
        private Spinner cmbSpecies;
        private Spinner cmbGrade;
        private Spinner cmbLength;
        private Spinner cmbTreatment;
        private Spinner cmbUOM;
        /// <summary>The ID of the principal chosen in the principal spinner, or 0.</summary>
        private int SelectedPrincipalID => (cmbPrincipal.SelectedItem as CustomList)?.ID ?? 0;
        /// <summary>
        /// Result of the selection. buildblankdd and the UOM handler reset it to an empty spec
        /// whenever a choice is incomplete, and the final match in CmbUOM_ItemSelected can set it
        /// to null.
        /// </summary>
        public LogSpecificationForMobile lspec = new LogSpecificationForMobile();
        /// <summary>
        /// When 1 or more, the principal list and the specs come from that order instead of from
        /// the user's companies.
        /// </summary>
        int OrderId;
        /// <summary>
        /// Previous spec used to preselect each level. BuildLogspecification overwrites the
        /// initializer, so it is null unless the second constructor receives a spec.
        /// </summary>
        private LogSpecificationForMobile plspec = new LogSpecificationForMobile();

        /// <summary>
        /// No order and no previous spec; if principal is given, it is preselected and locked.
        /// </summary>
        public SelectLogspecification(Android.Content.Context context, UserCompany principal = null)
        {
            BuildLogspecification(context, principal, 0, null);
        }

        /// <summary>
        /// Like the first constructor, but previouslogspec lets each level preselect its matching
        /// row.
        /// </summary>
        public SelectLogspecification(Android.Content.Context context, UserCompany principal, LogSpecificationForMobile previouslogspec)
        {
            BuildLogspecification(context, principal, 0, previouslogspec);
        }
        /// <summary>
        /// Order-driven form with no principal, so the principal spinner stays enabled and its rows
        /// come from the order's specs.
        /// </summary>
        public SelectLogspecification(Android.Content.Context context, int _orderId)
        {
            BuildLogspecification(context, null, _orderId, null);
        }


        /// <summary>
        /// Fields are set first because createPPLdropdown reads OrderId and _context and the
        /// handlers read plspec. The species, grade, length, treatment and UOM spinners get their
        /// handlers before any adapter with real rows is assigned, so a later selection, by the
        /// user or by SetSelection, drives the cascade.
        /// </summary>
        private void BuildLogspecification(Android.Content.Context context, UserCompany principal, int _orderId, LogSpecificationForMobile previouslogspec)
        {
            OrderId = _orderId;
            plspec = previouslogspec;
            _context = context;
            masterlayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            // Gives the whole block the unselected grid-cell background drawable.
            masterlayout.Background = context.GetDrawable(Resource.Drawable.grid_cell_background_unselected);

            LinearLayout.LayoutParams labelparams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
            // This one LayoutParams object, with a 40 left and 20 top margin, is passed to every
            // label view in the form.
            labelparams.SetMargins(40, 20, 0, 0);
            TextView labelText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_Principal), TextSize = 20 };
            masterlayout.AddView(labelText, labelparams);

            // The principal label and spinner sit directly in masterlayout. Species and grade are
            // stacked in a vertical column inside this horizontal row, and length and treatment
            // follow the same pattern in a second row below.
            LinearLayout mainLayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };
            LinearLayout llmain = mainLayout;
            LinearLayout SpeciesGradelayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout layout = SpeciesGradelayout;
            cmbSpecies = new Spinner(_context);
            // Species starts with only the placeholder row. Grade, length, treatment and UOM have
            // no adapter until a level above fills them.
            buildblankdd(cmbSpecies);
            cmbSpecies.ItemSelected += CmbSpecies_ItemSelected;
            cmbGrade = new Spinner(_context);
            cmbGrade.ItemSelected += CmbGrade_ItemSelected;
            cmbLength = new Spinner(_context);
            cmbLength.ItemSelected += CmbLength_ItemSelected;
            cmbTreatment = new Spinner(_context);
            cmbTreatment.ItemSelected += CmbTreatment_ItemSelected;
            cmbUOM = new Spinner(_context);
            cmbUOM.ItemSelected += CmbUOM_ItemSelected;
            cmbPrincipal = new Spinner(_context);
            // In the order path, createPPLdropdown is async void and awaits a fetch, so this
            // constructor can return before cmbPrincipal has an adapter. The spinner is filled
            // when the fetch completes. In the other path it is filled before this line returns.
            createPPLdropdown(principal);
            // The principal spinner is added right after its label and above the species and grade
            // row.
            masterlayout.AddView(cmbPrincipal);
            TextView specieslabelText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_Species), TextSize = 20 };
            LinearLayout species = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout speciesLL = species;
            speciesLL.AddView(specieslabelText, labelparams);
            speciesLL.AddView(cmbSpecies);
            LinearLayout grade = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout gradeLL = grade;
            TextView gradelabelText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_Grade), TextSize = 20 };
            gradeLL.AddView(gradelabelText, labelparams);
            gradeLL.AddView(cmbGrade);

            // The species and grade blocks share one vertical column, which then goes into the
            // horizontal row.
            layout.AddView(speciesLL);
            layout.AddView(gradeLL);
            llmain.AddView(layout);
            masterlayout.AddView(llmain);


            LinearLayout mainLayout2 = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Horizontal
            };
            LinearLayout llmain2 = mainLayout2;
            LinearLayout LengthTreatmentlayout = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout layout2 = LengthTreatmentlayout;
            LinearLayout Length = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout LengthLL = Length;
            TextView LenlabelText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_Length), TextSize = 20 };
            LengthLL.AddView(LenlabelText, labelparams);
            LengthLL.AddView(cmbLength);
            LinearLayout Treatment = new LinearLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent),
                Orientation = Orientation.Vertical
            };
            LinearLayout TreatmentLL = Treatment;
            TextView treatmentText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_Treatment), TextSize = 20 };
            TreatmentLL.AddView(treatmentText, labelparams);
            TreatmentLL.AddView(cmbTreatment);
            layout2.AddView(LengthLL);
            layout2.AddView(TreatmentLL);
            llmain2.AddView(layout2);
            masterlayout.AddView(llmain2);


            // The UOM label and spinner end the form, below the length and treatment row.
            TextView UOMlabelText = new TextView(context) { Text = _context.GetString(Resource.String.lbl_UOM), TextSize = 20 };
            masterlayout.AddView(UOMlabelText, labelparams);
            masterlayout.AddView(cmbUOM);
        }
        /// <summary>
        /// Replaces the spinner's rows with one placeholder whose ID is -1 and whose only
        /// Displaydata element is the upper-cased select label. It also resets lspec to an empty
        /// spec, so clearing any level discards a result chosen earlier.
        /// </summary>
        private void buildblankdd(Spinner spnr)
        {
            List<CustomList> speciesList = new List<CustomList>
                {
                    new CustomList()
                    {
                        // ID -1 marks the placeholder. Every handler checks ID > 0, so this row
                        // always counts as nothing chosen.
                        ID = -1,
                        Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                        ItemType = CustomList.ListType.ScanMode
                    }
                };
            var speciesAdapter = new LstAdapter(_context, speciesList);
            spnr.Adapter = speciesAdapter;
            // Clears the result even when the level being blanked is not UOM.
            lspec = new LogSpecificationForMobile();
        }




        /// <summary>
        /// Simplifies the build of a Principal/Product/LogLength dropdown and explodes the necessary methods to search and insert results into drop downs after selection.
        /// </summary>
        /// <param name="principal">The Principal selected in the Shipment build routine</param>
        async private void createPPLdropdown(UserCompany principal)
        {
            // A placeholder row is added only when no principal was given and there is no order.
            // With an order, the list starts with the first principal found in the order's specs.
            List<CustomList> principalList = new List<CustomList>();
            if (principal == null || principal.ID < 1)
            {
                if (OrderId < 1)
                    principalList.Add(new CustomList()
                    {
                        ID = -1,
                        Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                        ItemType = CustomList.ListType.ScanMode
                    });
            }

            if (OrderId < 1)
            {
                // Lists the current user's companies whose EnabledLocationId and LocationID both
                // equal LastLocationId, sorted by FullName. LastLocationId.Value throws if it has
                // no value. A company with a null ID gets row ID 0, which the principal handler
                // treats like the placeholder.
                foreach (UserCompany item in MainActivity.CurrentUser.UserCompanyList.Where(uc => uc.EnabledLocationId == MainActivity.CurrentUser.LastLocationId.Value && uc.LocationID == MainActivity.CurrentUser.LastLocationId.Value).OrderBy(p => p.FullName))
                    principalList.Add(new CustomList()
                    {
                        ID = item.ID.GetValueOrDefault(),
                        Displaydata = new string[] { item.FullName },
                        ItemType = CustomList.ListType.ScanMode
                    });
                var principalAdapter = new LstAdapter(_context, principalList);
                cmbPrincipal.Adapter = principalAdapter;
            }
            else
            {
                //Because we default in our workflow, building the principal/species could cause to many calls too soon.
                //So we pull the data into a list once, then use it if necessary.
                _LogSpecs = await WebService.GetLogSpecificationsByPrincipal(0, OrderId);
                // Runs once per order. The PrincipalID values filled in here are written into the
                // cached specs, so the later handlers, which filter by PrincipalID, match these
                // specs too.
                foreach (LogSpecificationForMobile item in _LogSpecs)
                {
                    if (item.PrincipalID == null || item.PrincipalID < 1)
                    {
                        // Resolves a missing PrincipalID by matching the spec's Principal text to
                        // a company ShortName. If no company matches, FirstOrDefault yields null
                        // and the ID stays unset.
                        item.PrincipalID = MainActivity.CurrentUser.UserCompanyList.Where(p => p.ShortName == item.Principal).Select(p => p.ID).FirstOrDefault();
                    }
                    // One entry is kept per principal ID, so specs that share a principal produce
                    // a single row. Specs whose PrincipalID could not be resolved are not listed.
                    if (item.PrincipalID != null && !principalList.Any(p => p.ID == item.PrincipalID))
                        principalList.Add(new CustomList()
                        {
                            ID = item.PrincipalID.Value,

                            Displaydata = new string[] { item.Principal },
                            ItemType = CustomList.ListType.ScanMode
                        });
                }
                var principalAdapter = new LstAdapter(_context, principalList);
                cmbPrincipal.Adapter = principalAdapter;
            }
            // The handler is attached only after the adapter is set, so the rows above are already
            // in place when it first reads SelectedItem.
            cmbPrincipal.ItemSelected += Pplspinner_ItemSelected;

            //If we have the Principal we select it and disable the control.
            if (principal != null && principal.ID > 0)
            {
                // Only reached when a principal was passed in, which the order constructor never
                // does.
                LstAdapter principalAdapter = cmbPrincipal.Adapter as LstAdapter;
                if (principalAdapter != null)
                {
                    // Selects the row whose ID is the given principal's ID, using the index that
                    // getIndex returns. The control is disabled even if the adapter is not a
                    // LstAdapter and no selection is made.
                    cmbPrincipal.SetSelection(principalAdapter.getIndex(principal.ID.Value));
                }
                cmbPrincipal.Enabled = false;
            }
        }
        /// <summary>
        /// async void, so the spec fetch finishes after the event returns and the species list is
        /// rebuilt then.
        /// </summary>
        private async void Pplspinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = sender as Spinner;

            if (spinner != null)
            {
                CustomList ppl = spinner.SelectedItem as CustomList;
                if (ppl != null)
                {
                    // The placeholder (-1) and rows with ID 0 go to the else branch, which resets
                    // species to the placeholder.
                    if (ppl.ID > 0)
                    {
                        // Without an order, each principal choice fetches that principal's specs
                        // and replaces _LogSpecs. With an order, the specs cached in
                        // createPPLdropdown are reused.
                        if (OrderId < 1)
                        {
                            _LogSpecs = await WebService.GetLogSpecificationsByPrincipal(ppl.ID, 0);
                        }



                        // When the fetch returns nothing, the species spinner keeps whatever rows
                        // it already had.
                        if (_LogSpecs != null && _LogSpecs.Count > 0)
                        {
                            //Populate the Species drop down based on the selected Principal value.
                            var tmp = _LogSpecs.Where(ls => ls.PrincipalID == ppl.ID).Select(ls => new { SpeciesID = ls.Species.SpeciesID, ShortCode = ls.Species.ShortCode }).Distinct();
                            List<CustomList> speciesList = new List<CustomList>
                            {
                                new CustomList()
                                    {
                                        ID = -1,
                                        Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                                        ItemType = CustomList.ListType.ScanMode
                                    }
                            };
                            foreach (var item in tmp)
                            {
                                CustomList value = new CustomList()
                                {
                                    ID = item.SpeciesID.Value,
                                    Displaydata = new string[] { item.ShortCode },
                                    ItemType = CustomList.ListType.ScanMode
                                };
                                speciesList.Add(value);
                            }
                            var speciesAdapter = new LstAdapter(_context, speciesList);
                            cmbSpecies.Adapter = speciesAdapter;


                            if (plspec != null)
                            {//if we pass in previous log info we attempt to automate the spinners all the way.
                                // The previous spec must have the same ID and belong to the
                                // selected principal. Otherwise nothing is preselected and the
                                // user picks by hand.
                                var previouslogspec = _LogSpecs.Where(ls => ls.ID == plspec.ID && ls.PrincipalID == ppl.ID).FirstOrDefault();
                                if (previouslogspec != null &&
                                    previouslogspec.ID > 0 &&
                                    previouslogspec.Species != null &&
                                    tmp.Any(ls => ls.SpeciesID == previouslogspec.Species.SpeciesID))
                                {
                                    // Selecting the species row triggers CmbSpecies_ItemSelected,
                                    // which continues preselecting down the levels.
                                    cmbSpecies.SetSelection(speciesAdapter.getIndex(previouslogspec.Species.SpeciesID.GetValueOrDefault()));
                                }
                            }
                        }
                    }
                    else
                    {
                        buildblankdd(cmbSpecies);
                    }
                }
            }
        }

        /// <summary>
        /// Only the grade spinner is reset here. Length, treatment and UOM are reset only when the
        /// grade handler runs for its placeholder row.
        /// </summary>
        private void CmbSpecies_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = sender as Spinner;

            if (spinner != null)
            {
                CustomList species = spinner.SelectedItem as CustomList;
                if (species != null)
                {
                    // A placeholder or ID 0 species resets grade to the placeholder.
                    if (species.ID > 0)
                    {
                        //Populate the Grade drop down based on the selected Species value.
                        if (_LogSpecs != null && _LogSpecs.Count > 0)
                        {
                            // Grades are drawn from the selected principal's specs of the species.
                            // Distinct on the anonymous type keeps one row per GradeID and
                            // ShortCode pair.
                            var tmp = _LogSpecs.Where(ls => ls.PrincipalID == SelectedPrincipalID && ls.Species.SpeciesID == species.ID).Select(ls => new { GradeID = ls.Grade.GradeID, ShortCode = ls.Grade.ShortCode }).Distinct();
                            List<CustomList> gradeList = new List<CustomList>
                            {
                                new CustomList()
                                    {
                                        ID = -1,
                                        Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                                        ItemType = CustomList.ListType.ScanMode
                                    }
                            };
                            foreach (var item in tmp)
                            {
                                CustomList value = new CustomList()
                                {
                                    ID = item.GradeID.Value,
                                    Displaydata = new string[] { item.ShortCode },
                                    ItemType = CustomList.ListType.ScanMode
                                };
                                gradeList.Add(value);
                            }
                            var gradeAdapter = new LstAdapter(_context, gradeList);
                            cmbGrade.Adapter = gradeAdapter;


                            if (plspec != null)
                            {//if we pass in previous log info we attempt to automate the spinners all the way.
                                // Unlike the principal level, this lookup does not filter by
                                // principal. It matches by spec ID and the chosen species.
                                var previouslogspec = _LogSpecs.Where(ls => ls.ID == plspec.ID && ls.Species.SpeciesID == species.ID).FirstOrDefault();
                                if (previouslogspec != null &&
                                    previouslogspec.ID > 0 &&
                                    previouslogspec.Grade != null &&
                                    tmp.Any(ls => ls.GradeID == previouslogspec.Grade.GradeID))
                                {
                                    // Selecting the grade row triggers CmbGrade_ItemSelected,
                                    // which continues the preselection.
                                    cmbGrade.SetSelection(gradeAdapter.getIndex(previouslogspec.Grade.GradeID.GetValueOrDefault()));
                                }
                            }
                        }
                        else
                        {
                            // Reached when no specs are cached; grade is reset to the placeholder.
                            buildblankdd(cmbGrade);
                        }
                    }
                    else
                    {
                        buildblankdd(cmbGrade);
                    }
                }
                else
                {
                    buildblankdd(cmbGrade);
                }

            }
            else
            {
                buildblankdd(cmbGrade);
            }
        }
        /// <summary>
        /// Species is read from cmbSpecies rather than from the sender, so a grade choice is
        /// ignored unless a real species is selected.
        /// </summary>
        private void CmbGrade_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList species = cmbSpecies.SelectedItem as CustomList;
            if (species != null && species.ID > 0)
            {
                Spinner spinner = sender as Spinner;

                if (spinner != null)
                {
                    CustomList grade = spinner.SelectedItem as CustomList;

                    if (grade != null && grade.ID > 0)
                    {
                        //Populate the Length drop down based on the selected Grade value.
                        if (_LogSpecs != null && _LogSpecs.Count > 0)
                        {
                            // Length rows get running IDs 1, 2, 3 in list order, not database IDs.
                            // The handlers below identify a length by the cut length text in
                            // Displaydata[1], not by ID.
                            int i = 1;
                            // Rows are distinct on SaleCutLength, CutLength and SaleLength
                            // together. SaleLength is not displayed, so two rows can show the same
                            // text.
                            var tmp = _LogSpecs.Where(ls => ls.PrincipalID == SelectedPrincipalID && ls.Species.SpeciesID == species.ID && ls.Grade.GradeID == grade.ID).Select(c => new { SaleCutLength = c.SCLengths.SaleCutLength, CutLength = c.SCLengths.CutLength, SaleLength = c.SaleLength }).Distinct();
                            List<CustomList> lengthList = new List<CustomList>
                            {
                                new CustomList()
                                    {
                                        // The placeholder's second element, "-1.0", parses to -1,
                                        // so the "> 0" checks in the later handlers skip it.
                                        ID = -1,
                                        Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-","-1.0" },
                                        ItemType = CustomList.ListType.ScanMode
                                    }
                            };
                            foreach (var item in tmp)
                            {
                                CustomList value = new CustomList()
                                {
                                    ID = i,
                                    Displaydata = new string[] { item.SaleCutLength, item.CutLength.ToString() },
                                    ItemType = CustomList.ListType.ScanMode
                                };
                                lengthList.Add(value);
                                i++;
                            }
                            var lengthAdapter = new LstAdapter(_context, lengthList);
                            cmbLength.Adapter = lengthAdapter;



                            if (plspec != null)
                            {//if we pass in previous log info we attempt to automate the spinners all the way.
                                var previouslogspec = _LogSpecs.Where(ls => ls.ID == plspec.ID && ls.Species.SpeciesID == species.ID && ls.Grade.GradeID == grade.ID).FirstOrDefault();
                                if (previouslogspec != null &&
                                    previouslogspec.ID > 0 &&
                                    previouslogspec.Grade != null &&
                                    tmp.Any(ls => ls.CutLength == previouslogspec.CutLength))
                                {
                                    // Finds the row by parsing its stored text back to a float and
                                    // comparing it with the previous spec's CutLength. Only texts
                                    // longer than one character are parsed.
                                    var selectMe = lengthList.Where(l => l.Displaydata[1].Length > 1 && float.Parse(l.Displaydata[1]) == previouslogspec.CutLength).FirstOrDefault();
                                    if (selectMe != null)
                                    {
                                        // lengthList is the list given to the adapter, so its
                                        // index is used as the spinner position. The selection
                                        // triggers the length handler.
                                        cmbLength.SetSelection(lengthList.IndexOf(selectMe));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when no specs are cached; length is reset to the
                            // placeholder.
                            buildblankdd(cmbLength);
                        }
                    }
                    else
                    {
                        buildblankdd(cmbLength);
                    }
                }
                else
                {
                    buildblankdd(cmbLength);
                }
            }
            else
            {
                buildblankdd(cmbLength);
            }
        }
        /// <summary>
        /// Reads the species and grade choices from their spinners and the length from the sender.
        /// Treatment is reset when species or length is missing; if grade is missing, nothing
        /// changes.
        /// </summary>
        private void CmbLength_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList species = cmbSpecies.SelectedItem as CustomList;
            if (species != null && species.ID > 0)
            {
                CustomList grade = cmbGrade.SelectedItem as CustomList;

                if (grade != null && grade.ID > 0)
                {
                    Spinner spinner = sender as Spinner;

                    if (spinner != null)
                    {
                        CustomList lngth = spinner.SelectedItem as CustomList;
                        // Length > 1 skips the one-element placeholder that buildblankdd creates.
                        // The "> 0" parse skips the "-1.0" placeholder built in the grade handler.
                        if (lngth != null && lngth.Displaydata.Length > 1 && float.Parse(lngth.Displaydata[1]) > 0)
                        {
                            //Populate the Treatment drop down based on the selected Length value.
                            if (_LogSpecs != null && _LogSpecs.Count > 0)
                            {
                                // A length row is matched to specs by comparing
                                // SCLengths.CutLength with the float parsed from the row's text.
                                var tmp = _LogSpecs.Where(ls => ls.PrincipalID == SelectedPrincipalID && ls.Species.SpeciesID == species.ID && ls.Grade.GradeID == grade.ID && ls.SCLengths.CutLength == float.Parse(lngth.Displaydata[1])).Select(c => new { TreatmentID = c.Treatment.TreatmentID, ShortCode = c.Treatment.ShortCode }).Distinct();
                                List<CustomList> treatmentList = new List<CustomList>
                                {
                                    new CustomList()
                                        {
                                            ID = -1,
                                            Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                                            ItemType = CustomList.ListType.ScanMode
                                        }
                                };
                                foreach (var item in tmp)
                                {
                                    CustomList value = new CustomList()
                                    {
                                        ID = item.TreatmentID.Value,
                                        Displaydata = new string[] { item.ShortCode },
                                        ItemType = CustomList.ListType.ScanMode
                                    };
                                    treatmentList.Add(value);
                                }
                                var treatmentAdapter = new LstAdapter(_context, treatmentList);
                                cmbTreatment.Adapter = treatmentAdapter;


                                if (plspec != null)
                                {//if we pass in previous log info we attempt to automate the spinners all the way.
                                    // This lookup compares the spec's CutLength, while the filter
                                    // above uses SCLengths.CutLength.
                                    var previouslogspec = _LogSpecs.Where(ls => ls.ID == plspec.ID && ls.Species.SpeciesID == species.ID
                                                                               && ls.Grade.GradeID == grade.ID
                                                                               && ls.CutLength == float.Parse(lngth.Displaydata[1])).FirstOrDefault();
                                    if (previouslogspec != null &&
                                        previouslogspec.ID > 0 &&
                                        previouslogspec.Treatment != null &&
                                        tmp.Any(ls => ls.TreatmentID == previouslogspec.Treatment.TreatmentID))
                                    {
                                        // Selecting the treatment row triggers
                                        // CmbTreatment_ItemSelected for the next level.
                                        cmbTreatment.SetSelection(treatmentAdapter.getIndex(previouslogspec.Treatment.TreatmentID.GetValueOrDefault()));
                                    }
                                }
                            }
                            else
                            {
                                buildblankdd(cmbTreatment);
                            }
                        }
                        else
                        {
                            buildblankdd(cmbTreatment);
                        }
                    }
                    else
                    {
                        buildblankdd(cmbTreatment);
                    }
                }
            }
            else
            {
                buildblankdd(cmbTreatment);
            }
        }
        /// <summary>
        /// Needs real species, grade, length and treatment choices before it fills UOM. Any missing
        /// choice resets UOM to the placeholder, which also clears lspec through buildblankdd.
        /// </summary>
        private void CmbTreatment_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList species = cmbSpecies.SelectedItem as CustomList;
            if (species != null && species.ID > 0)
            {
                CustomList grade = cmbGrade.SelectedItem as CustomList;
                if (grade != null && grade.ID > 0)
                {
                    CustomList lngth = cmbLength.SelectedItem as CustomList;
                    // Unlike the length handler, this check parses Displaydata[1] without first
                    // checking that the row has two elements.
                    if (lngth != null && float.Parse(lngth.Displaydata[1]) > 0)
                    {
                        Spinner spinner = sender as Spinner;

                        if (spinner != null)
                        {
                            CustomList treatment = spinner.SelectedItem as CustomList;

                            if (treatment != null && treatment.ID > 0)
                            {

                                //Populate the UOM drop down based on the selected items.
                                if (_LogSpecs != null && _LogSpecs.Count > 0)
                                {
                                    // The UOM rows come from specs that match the principal and
                                    // all four chosen keys, one row per UOMID and ShortCode pair.
                                    var tmp = _LogSpecs.Where(ls => ls.PrincipalID == SelectedPrincipalID && ls.Species.SpeciesID == species.ID
                                                                && ls.Grade.GradeID == grade.ID
                                                                && ls.SCLengths.CutLength == float.Parse(lngth.Displaydata[1])
                                                                && ls.Treatment.TreatmentID == treatment.ID).Select(c => new { UOMID = c.UOM.UOMID, ShortCode = c.UOM.ShortCode }).Distinct();
                                    List<CustomList> uomList = new List<CustomList>
                                    {
                                        new CustomList()
                                        {
                                            ID = -1,
                                            Displaydata = new string[] { $"-{_context.GetString(Resource.String.lbl_Select).ToUpper()}-" },
                                            ItemType = CustomList.ListType.ScanMode
                                        }
                                    };
                                    foreach (var item in tmp)
                                    {
                                        CustomList value = new CustomList()
                                        {
                                            ID = item.UOMID.Value,
                                            Displaydata = new string[] { item.ShortCode },
                                            ItemType = CustomList.ListType.ScanMode
                                        };
                                        uomList.Add(value);
                                    }
                                    var uomAdapter = new LstAdapter(_context, uomList);
                                    cmbUOM.Adapter = uomAdapter;

                                    if (plspec != null)
                                    {//if we pass in previous log info we attempt to automate the spinners all the way.
                                        var previouslogspec = _LogSpecs.Where(ls => ls.ID == plspec.ID && ls.Species.SpeciesID == species.ID
                                                                                && ls.Grade.GradeID == grade.ID
                                                                                && ls.CutLength == float.Parse(lngth.Displaydata[1]) &&
                                                                                ls.Treatment.TreatmentID == treatment.ID).FirstOrDefault();
                                        // This check tests Treatment for null, then reads
                                        // UOM.UOMID.
                                        if (previouslogspec != null &&
                                            previouslogspec.ID > 0 &&
                                            previouslogspec.Treatment != null &&
                                            tmp.Any(ls => ls.UOMID == previouslogspec.UOM.UOMID))
                                        {
                                            // Selecting the UOM row triggers CmbUOM_ItemSelected,
                                            // which sets lspec and ends the preselection.
                                            cmbUOM.SetSelection(uomAdapter.getIndex(previouslogspec.UOM.UOMID.GetValueOrDefault()));
                                        }
                                    }
                                }
                                else
                                {
                                    buildblankdd(cmbUOM);
                                }
                            }
                            else
                            {
                                buildblankdd(cmbUOM);
                            }
                        }
                        else
                        {
                            buildblankdd(cmbUOM);
                        }
                    }
                    else
                    {
                        buildblankdd(cmbUOM);
                    }
                }
                else
                {
                    buildblankdd(cmbUOM);
                }
            }
            else
            {
                buildblankdd(cmbUOM);
            }
        }
        /// <summary>
        /// Final level. It sets lspec from a full set of choices and reads each earlier level from
        /// its spinner, since only the UOM comes from the sender.
        /// </summary>
        private void CmbUOM_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            CustomList species = cmbSpecies.SelectedItem as CustomList;
            if (species != null && species.ID > 0)
            {
                CustomList grade = cmbGrade.SelectedItem as CustomList;
                if (grade != null && grade.ID > 0)
                {
                    CustomList lngth = cmbLength.SelectedItem as CustomList;
                    if (lngth != null && float.Parse(lngth.Displaydata[1]) > 0)
                    {
                        CustomList treatment = cmbTreatment.SelectedItem as CustomList;
                        if (treatment != null && treatment.ID > 0)
                        {
                            Spinner spinner = sender as Spinner;

                            if (spinner != null)
                            {
                                CustomList uom = spinner.SelectedItem as CustomList;

                                if (uom != null && uom.ID > 0)
                                {
                                    //Find the log specification matching the selected items.
                                    if (_LogSpecs != null && _LogSpecs.Count > 0)
                                    {
                                        // The final match keeps the first spec whose principal and
                                        // five chosen keys all agree. If nothing matches, FirstOrDefault
                                        // leaves lspec null rather than an empty spec.
                                        lspec = _LogSpecs.Where(ls => ls.PrincipalID == SelectedPrincipalID && ls.Species.SpeciesID == species.ID
                                                                    && ls.Grade.GradeID == grade.ID
                                                                    && ls.SCLengths.CutLength == float.Parse(lngth.Displaydata[1])
                                                                    && ls.Treatment.TreatmentID == treatment.ID
                                                                    && ls.UOM.UOMID == uom.ID).FirstOrDefault();
                                    }
                                    else
                                    {
                                        // No specs are cached, so the result is reset to an empty
                                        // spec.
                                        lspec = new LogSpecificationForMobile();
                                    }
                                }
                                else
                                {
                                    // The placeholder UOM row was chosen, so a result from an
                                    // earlier full selection is replaced by an empty spec.
                                    lspec = new LogSpecificationForMobile();
                                }
                            }
                            else
                            {
                                lspec = new LogSpecificationForMobile();
                            }
                        }
                        else
                        {
                            // Each unmet condition from here down also resets lspec. This only
                            // happens when this handler runs, and a choice made higher up reaches
                            // it only through the cascade.
                            lspec = new LogSpecificationForMobile();
                        }
                    }
                    else
                    {
                        lspec = new LogSpecificationForMobile();
                    }
                }
                else
                {
                    lspec = new LogSpecificationForMobile();
                }
            }
            else
            {
                // With no real species chosen, the result is always reset.
                lspec = new LogSpecificationForMobile();
            }
        }
    }
}
