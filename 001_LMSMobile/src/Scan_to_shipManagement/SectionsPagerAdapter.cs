/*
 * Feeds a view pager exactly two pages, each a PlaceholderFragment made from its page number.
 */
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using LMSMobile.Classes;


namespace LMSMobile.Scan_to_shipManagement
{
    public class SectionsPagerAdapter : FragmentPagerAdapter
    {
        public SectionsPagerAdapter(FragmentManager fm) : base(fm) { }

        public override int Count => 2;

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Positions 0 and 1 become page numbers 1 and 2.
            return PlaceholderFragment.newInstance(position + 1);
        }
    }
}
