/*
 * A fragment whose layout depends on a page number kept in its arguments. newInstance stores the
 * number in a Bundle. OnCreateView inflates the Pullout layout for page 1 and the Main_Activity
 * layout for any other value.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;

namespace LMSMobile.Classes;

public class PlaceholderFragment : Fragment
{

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
    }
    static readonly string ARG_PAGE_NUMBER = "ARG_PAGE_NUMBER";

    public static PlaceholderFragment newInstance(int sectionNumber)
    {
        PlaceholderFragment fragment = new PlaceholderFragment();
        Bundle args = new Bundle();
        // Keeping the number in Arguments rather than in a field lets it survive the system
        // recreating the fragment.
        args.PutInt(ARG_PAGE_NUMBER, sectionNumber);
        fragment.Arguments = args;

        return fragment;
    }
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        int i = Arguments.GetInt(ARG_PAGE_NUMBER);
        if (i == 1)
        {
            return inflater.Inflate(Resource.Layout.Pullout, container, false);
        }
        else
        {
            return inflater.Inflate(Resource.Layout.Main_Activity, container, false);
        }

    }

}
