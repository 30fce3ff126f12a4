/*
 * Holds one log's record and derives its small-end diameter and volumes from end diameters held in
 * metres. Scale uses only SED1 and SED2: it orders them, sets AvgSED through GetAverageSED and
 * fills Volume and DocketSLVolume with the GetJasVolume formula, once with SaleLength and once
 * with DocketLogSpecSL. BothEndScale also reads the second end's BarcodeEnd2ED1 and BarcodeEnd2ED2
 * and lets UOMID choose GetThreeDVolume or GetBreretonVolume, which overwrite AvgSED and AvgLED as
 * they run. Null inputs are read as 0 and volumes are rounded to three decimals.
 */
namespace LMSShared.Model
{
    using System;
    using System.Collections.Generic;

    public class Log
    {
        public int DocketStatusID;
        public bool Active;
        public int ID { get; set; }
        public int? ParentID { get; set; }
        public string Barcode { get; set; }
        public float? SED1 { get; set; }
        public float? SED2 { get; set; }
        public float? AvgSED { get; set; }
        public float? AvgLED { get; set; }
        public float? Volume { get; set; }
        public float? Weight { get; set; }
        public int? Amount { get; set; }
        public string Condition { get; set; }
        public bool Ticketed { get; set; }
        public int PrincipalID { get; set; }
        public string Principal { get; set; }
        public string PrincipalShort { get; set; }
        public int LocationID { get; set; }
        public string Location { get; set; }
        public string DocketNumber { get; set; }
        public int DocketID { get; set; }
        public int LogSpecificationID { get; set; }
        public int? SpeciesID { get; set; }
        public string Species { get; set; }
        public int? GradeID { get; set; }
        public string Grade { get; set; }
        public string ForestOwner { get; set; }
        public int? MinSED { get; set; }
        public int? MinTolSED { get; set; }
        public int? MaxSED { get; set; }
        public int? MaxTolSED { get; set; }
        public string FlaggedORMarked { get; set; }
        public int? TreatmentID { get; set; }
        public string Treatment { get; set; }
        public float? CutLength { get; set; }
        public float? SaleLength { get; set; }
        public int? LogTypeID { get; set; }
        public string Carrier { get; set; }
        public string LogType { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }
        public int? RowID { get; set; }
        public string RowName { get; set; }
        public int? YardID { get; set; }
        public string YardName { get; set; }
        public int? StatusID { get; set; }
        public string Status { get; set; }
        public DateTime? ScaleDate { get; set; }
        public string ScaleUser { get; set; }
        public DateTime? CheckScaleDate { get; set; }
        public string CheckScaleUser { get; set; }
        public DateTime? RejectDate { get; set; }
        public string RejectUser { get; set; }
        public int? RejectCodeID { get; set; }
        public string RejectCode { get; set; }
        public DateTime? RegradeDate { get; set; }
        public string RegradeUser { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? ChangeDate { get; set; }
        public string ChangeType { get; set; }
        public string ChangeUser { get; set; }
        public float? DocketSLVolume { get; set; }
        public float? DocketLogSpecSL { get; set; }
        public string LogSpecification { get; set; }
        public string LoggingContractor { get; set; }
        public string LoggingCrew { get; set; }
        public bool CanbeScaled { get; set; }
        public DateTime? FetchedDate { get; set; }
        public string OpID { get; set; }
        public int? TransportModeId { get; set; }
        public float? BarcodeEnd2ED1 { get; set; }
        public float? BarcodeEnd2ED2 { get; set; }
        public int? UOMID { get; set; }
        public int? LogInfo { get; set; }
        public string BarcodeEnd1 { get; set; }
        public string BarcodeEnd2 { get; set; }

        public void Scale()
        {
            // The lifted comparison is already false if either value is null, so only two real
            // diameters are swapped, leaving SED1 the smaller.
            if (SED1 > SED2 && (SED1 != null && SED2 != null))
            {
                float? tempSed = SED1;
                SED1 = SED2;
                SED2 = tempSed;
            }
            // GetAverageSED orders its inputs itself, so the swap only affects what stays stored
            // in SED1 and SED2.
            this.AvgSED = GetAverageSED(SED1.GetValueOrDefault(), SED2.GetValueOrDefault());
            // A null SaleLength becomes 0 and gives a volume of 0; e.g. AvgSED 0.22 m with 5 m
            // gives 22² × 5 / 10000 = 0.242.
            this.Volume = GetJasVolume(SaleLength.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault());
            DocketSLVolume = GetJasVolume(DocketLogSpecSL.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault());
        }

        /// <summary>
        /// Only UOMID 2 and 4 are handled; for any other value, null included, Volume,
        /// DocketSLVolume, AvgSED and AvgLED keep their previous values.
        /// </summary>
        public void BothEndScale()
        {
            if (UOMID == 2)
            {
                this.Volume = GetThreeDVolume(SaleLength.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault(), BarcodeEnd2ED1.GetValueOrDefault(), BarcodeEnd2ED2.GetValueOrDefault());
                DocketSLVolume = GetThreeDVolume(DocketLogSpecSL.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault(), BarcodeEnd2ED1.GetValueOrDefault(), BarcodeEnd2ED2.GetValueOrDefault());
            }
            if (UOMID == 4)
            {
                this.Volume = GetBreretonVolume(SaleLength.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault(), BarcodeEnd2ED1.GetValueOrDefault(), BarcodeEnd2ED2.GetValueOrDefault());
                // The same Brereton formula, applied to the docket spec's sale length instead of
                // the log's own.
                this.DocketSLVolume = GetBreretonVolume(DocketLogSpecSL.GetValueOrDefault(), SED1.GetValueOrDefault(), SED2.GetValueOrDefault(), BarcodeEnd2ED1.GetValueOrDefault(), BarcodeEnd2ED2.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Overload for an already-averaged diameter in metres, such as a GetAverageSED result; the
        /// three-argument overload repeats this formula after averaging.
        /// </summary>
        public static float GetJasVolume(float length, float avgSED)
        {
            float volume = 0;
            avgSED *= 100; //Converts to centimeters
            if (length < 6)
            {
                volume = (float)Math.Pow(avgSED, 2) * length / 10000f;
            }
            else
            {
                // From 6 m the diameter grows by half of each whole metre past 4 before squaring:
                // 22 cm at 8.1 m uses 24, so 576 × 8.1 / 10000 = 0.46656, rounded to 0.467. The
                // halving is in double, so 7.x m adds 1.5 cm.
                volume = (float)Math.Pow((avgSED + ((Math.Floor(length) - 4) / 2)), 2) * length / 10000f;
            }
            volume = (float)Math.Round(volume, 3);
            return (volume);
        }

        /// <summary>
        /// Calculates the JAS log volume.
        /// </summary>
        /// <param name="length">The length<see cref="float"/>.</param>
        /// <param name="sed1">The sed1<see cref="float"/>.</param>
        /// <param name="sed2">The sed2<see cref="float"/>.</param>
        /// <returns>The <see cref="float"/>.</returns>
        public static float GetJasVolume(float length, float sed1, float sed2)
        {
            float volume = 0;
            float avgSED = Log.GetAverageSED((float)sed1, (float)sed2);
            avgSED *= 100;
            if (length < 6)
            {
                volume = (float)Math.Pow(avgSED, 2) * length / 10000f;
            }
            else
            {
                volume = (float)Math.Pow((avgSED + ((Math.Floor(length) - 4) / 2)), 2) * length / 10000f;
            }
            volume = (float)Math.Round(volume, 3);
            return (volume);
        }

        /// <summary>
        /// Returns a whole number of centimetres divided by 100. From 14 cm up both diameters are
        /// rounded down to even centimetres and the smaller one rises by 2 for every full 6 cm (8
        /// cm above 38) by which the larger exceeds it.
        /// </summary>
        public static float GetAverageSED(float sed1, float sed2)
        {
            //get smaller
            float averageSED = 0;
            float sed = 0;
            float ledTemp = 0;

            // convert SED meters to SED centimeters
            sed1 = (int)(sed1 * 100);
            // The int cast truncates, so 0.215 m becomes 21 cm before any comparison.
            sed2 = (int)(sed2 * 100);
            if (sed1 > sed2)
            {
                sed = sed2;
                ledTemp = sed1;
            }
            else
            {
                sed = sed1;
                ledTemp = sed2;
            }

            // Below 14 cm the larger diameter is ignored: 0.12 m and 0.30 m give 0.12 m.
            if (sed < 14)
            {
                averageSED = (float)Math.Floor(sed);
            }
            else
            {
                sed = (float)Math.Floor(sed);
                if ((sed % 2) != 0)
                {
                    sed--;
                }
                ledTemp = (float)Math.Floor(ledTemp);
                if ((ledTemp % 2) != 0)
                {
                    ledTemp--;
                }
                // The band is tested after evening, so a raw 39 cm (now 38) still uses the 6 cm
                // step; e.g. 21 and 28 cm become 20 and 28, giving 20 + 2 × floor(8 / 6) = 22 cm,
                // returned as 0.22.
                if (sed >= 14 && sed <= 38)
                {
                    averageSED = sed + 2 * (float)Math.Floor((ledTemp - sed) / 6);
                }
                else
                {
                    // For example, 40 and 50 cm give 40 + 2 × floor(10 / 8) = 42 cm.
                    averageSED = sed + 2 * (float)Math.Floor((ledTemp - sed) / 8);
                }
            }

            // convert cm to meter
            averageSED /= 100;
            return averageSED;
        }

        /// <summary>
        /// Each end's two diameters are averaged in cm and the smaller average is taken as the
        /// small end, so the order of the ends does not matter.
        /// </summary>
        private float GetThreeDVolume(float length, float sed1, float sed2, float BarcodeEnd2ED1, float BarcodeEnd2ED2)
        {
            double sed = 0;
            double led = 0;
            float avgEnd1 = (sed1 * 100 + sed2 * 100) / 2;
            float avgEnd2 = (BarcodeEnd2ED1 * 100 + BarcodeEnd2ED2 * 100) / 2;
            if (avgEnd1 > avgEnd2)
            {
                led = avgEnd1;
                sed = avgEnd2;
            }
            else
            {
                sed = avgEnd1;
                led = avgEnd2;
            }
            this.AvgSED = (float)(sed / 100);
            this.AvgLED = (float)led / 100;
            // Log10(x) / Log10(e) is ln(x); the ratio is the taper in cm per metre of length.
            double logsed = Math.Log10(length) / Math.Log10(Math.E);
            double loglratio = Math.Log10((led - sed) / length) / Math.Log10(Math.E);
            // The last term, 0.07854 × sed² × length / 1000, equals π/4 × (sed in m)² × length, a
            // cylinder at the small-end diameter; the exponential term's logarithm rises with
            // ln(length), sed and ln(taper). With equal ends ln(0) is negative infinity, Exp gives
            // 0 and only the cylinder remains.
            return (float)(Math.Round(((Math.Exp(1.944157 * logsed + .029931 * sed - .038675 + .884711 * loglratio) + .07854 * Math.Pow(sed, 2) * length) / 1000f), 3));
        }

        /// <summary>
        /// Unlike GetThreeDVolume it floors the stored AvgSED and AvgLED to whole cm and uses their
        /// midpoint as a single diameter.
        /// </summary>
        private float GetBreretonVolume(float length, float sed1, float sed2, float BarcodeEnd2ED1, float BarcodeEnd2ED2)
        {
            double sed = 0;
            double led = 0;
            float avgEnd1 = (sed1 * 100 + sed2 * 100) / 2;
            float avgEnd2 = (BarcodeEnd2ED1 * 100 + BarcodeEnd2ED2 * 100) / 2;
            if (avgEnd1 > avgEnd2)
            {
                led = avgEnd1;
                sed = avgEnd2;
            }
            else
            {
                sed = avgEnd1;
                led = avgEnd2;
            }
            this.AvgSED = (float)(Math.Floor(sed) / 100);
            this.AvgLED = (float)(Math.Floor(led) / 100);
            float? avg = (AvgSED + AvgLED) / 2;
            // This is π/4 × d² × length with d in cm and length in m; ends averaging 31 and 41 cm
            // give d = 36 and, at 6 m, about 0.611 m³.
            return (float)Math.Round((.7854 * Math.Pow((float)avg * 100, 2) * length) / 10000, 3);
        }
    }
}
