/*
 * Supplies views for an Android Spinner from the spinner_item layout. Position 0 is a gray,
 * unselectable placeholder, and later rows are black, enabled entries. GetView inflates rows or
 * reuses them, and it tags each new row with an empty holder so that a recycled row can be
 * recognised. GetDropDownView builds on GetView and then colours the row.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace FCMNotifications
{
    class SpinAdapter : BaseAdapter
    {
        Context context;
        public SpinAdapter(Context context)
        {
            this.context = context;
        }

        public override Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // The cast requires the root of spinner_item to be a TextView; otherwise it throws
            // InvalidCastException.
            View txtViewOpcao = convertView ?? GetView(position, convertView, parent);
            TextView textView = (TextView)txtViewOpcao;
            
            if (position == 0)
            {
                textView.SetTextColor(Color.Gray);
                return txtViewOpcao;
            }
            textView.SetTextColor(Color.Black);
            return txtViewOpcao;
        }

        public override bool IsEnabled(int position)
        {
            // Disabling position 0 stops the placeholder from being picked in the dropdown.
            if (position==0)
            {
                return false;
            }
            return true;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View txtViewOpcao = convertView;

            SpinAdapterViewHolder holder = null;

            if (txtViewOpcao != null)
            {
                // A convertView without this holder tag, such as one inflated elsewhere, is
                // discarded and a fresh row is inflated.
                holder = txtViewOpcao.Tag as SpinAdapterViewHolder;
            }
            if (holder == null)
            {
                holder = new SpinAdapterViewHolder();
                var inflater = context.GetSystemService(Context.LayoutInflaterService).JavaCast<LayoutInflater>();
                txtViewOpcao = inflater.Inflate(Resource.Layout.spinner_item, parent, false);
                txtViewOpcao.Tag = holder;
            }

            return txtViewOpcao;
        }

        public override int Count
        {
            get { return 0; }
        }

    }

    class SpinAdapterViewHolder : Object
    {

    }
}
