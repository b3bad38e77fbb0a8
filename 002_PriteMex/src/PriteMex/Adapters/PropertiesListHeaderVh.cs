/*
 * Holds the property list's header row with a back button and an add button; each fades on click
 * and then calls its parameterless callback.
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
    class PropertiesListHeaderVh : RecyclerView.ViewHolder
    {
        public ImageView backBtn { get; set; }
        public ImageView addBtn { get; set; }

        public PropertiesListHeaderVh(View itemView, Action backBtnClickListener, Action addBtnClickListener) : base(itemView)
        {
            backBtn = itemView.FindViewById<ImageView>(Resource.Id.backBtn);
            addBtn = itemView.FindViewById<ImageView>(Resource.Id.addBtn);

            // Each button is optional: a layout without it leaves the property null and no handler
            // is attached, so the matching callback is then never called.
            if(backBtn != null)
            {
                backBtn.Click += delegate
                {
                    backBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    backBtnClickListener();
                };
            }

            if (addBtn != null)
            {
                addBtn.Click += delegate
                {
                    addBtn.StartAnimation(new AlphaAnimation(1f, 0.8f));
                    addBtnClickListener();
                };
            }
        }
    }
}
