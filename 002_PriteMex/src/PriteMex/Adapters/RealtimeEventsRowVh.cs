/*
 * Caches the views of one event row so binding does not search the hierarchy again, and turns taps
 * into calls to the supplied callback. The adapter hides or fills the optional parts (employee
 * header, image, new badge, arrow) on each bind.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

using Android.Views.Animations;

namespace PriteMex.Adapters
{
    class RealtimeEventsRowVh : RecyclerView.ViewHolder
    {
        public LinearLayout employeeHeaderLayout { get; set; }
        public TextView employeeRoleText { get; set; }
        public TextView employeeNameText { get; set; }
        public TextView employeeRatingText { get; set; }
        public ImageView imageView { get; set; }
        public TextView descriptionText { get; set; }
        public TextView timeText { get; set; }
        public TextView newText { get; set; }
        public ImageView arrowRightImg { get; set; }

        public RealtimeEventsRowVh(View itemView, Action<int> OnRowClickListener) : base(itemView)
        {
            employeeHeaderLayout = itemView.FindViewById<LinearLayout>(Resource.Id.employee_header_layout);
            employeeNameText = itemView.FindViewById<TextView>(Resource.Id.employee_name_text);
            employeeRoleText = itemView.FindViewById<TextView>(Resource.Id.employee_role_text);
            employeeRatingText = itemView.FindViewById<TextView>(Resource.Id.employee_rating_text);
            imageView = itemView.FindViewById<ImageView>(Resource.Id.image_view);
            descriptionText = itemView.FindViewById<TextView>(Resource.Id.description_text);
            timeText = itemView.FindViewById<TextView>(Resource.Id.time_text);
            newText = itemView.FindViewById<TextView>(Resource.Id.new_text);
            arrowRightImg = itemView.FindViewById<ImageView>(Resource.Id.arrow_right_img);

            // Each tap dims the row with an alpha animation, then reports LayoutPosition, which
            // counts the header row, so the item index is one less.
            itemView.Click += (e, i) => {
                itemView.StartAnimation(new AlphaAnimation(1f, 0.8f));
                // The callback is invoked without a null check, so a null listener throws on the
                // first tap.
                OnRowClickListener(this.LayoutPosition);
            };
        }
    }
}
