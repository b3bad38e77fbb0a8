/*
 * Holds the empty-state row of the property list, which has only the in-use and not-in-use toggle
 * buttons. Each click fades its button and then calls the matching parameterless callback; the
 * adapter sets which button is bold when it binds the row.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using PriteMex.Models;
using PriteMex.Helpers;

namespace PriteMex.Adapters
{
    class PropertiesListEmptyVh : RecyclerView.ViewHolder
    {
        public Button inUseBtn { get; set; }
        public Button notInUseBtn { get; set; }

        public PropertiesListEmptyVh(View itemView, Action inUseBtnClickLister, Action notInUseBtnClickLister) : base(itemView)
        {
            inUseBtn = itemView.FindViewById<Button>(Resource.Id.inUseBtn);
            notInUseBtn = itemView.FindViewById<Button>(Resource.Id.notInUseBtn);

            inUseBtn.Click += delegate
            {
                inUseBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                inUseBtnClickLister();
            };

            notInUseBtn.Click += delegate
            {
                notInUseBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                notInUseBtnClickLister();
            };
        }
    }
}
