/*
 * Binds a list of Estrutura entries to rows showing each structure's name and level. One row
 * layout is inflated for every position, through a private nested view holder.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using PriteMex.Models;

namespace PriteMex.Adapters
{
    class BuildingsStructuresListAdapter : RecyclerView.Adapter
    {
        protected LayoutInflater inflater;

        private Context context;
        private List<Estrutura> items;

        public BuildingsStructuresListAdapter(Context context, List<Estrutura> items)
        {
            this.context = context;
            this.items = items;

            inflater = LayoutInflater.From(context);
        }

        public override int ItemCount => items.Count;

        /// <summary>
        /// Row ids are just positions, so an id follows the slot rather than the structure when the
        /// list changes.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as BuildingStrcutureVh;

            var item = items[position];

            // The name carries a trailing separator, so a row reads e.g. "Farm - " paired with
            // "Lvl. 3".
            vh.structureNameText.Text = item.destrutura + " - ";
            vh.structureLevelText.Text = "Lvl. " + item.nivel.ToString();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new BuildingStrcutureVh(inflater.Inflate(Resource.Layout.view_building_structures_list_item, parent, false), viewType);
        }

        class BuildingStrcutureVh : RecyclerView.ViewHolder
        {
            public TextView structureNameText { get; set; }
            public TextView structureLevelText { get; set; }

            /// <summary>
            /// Finds both text views once per holder, so binding only sets their text.
            /// </summary>
            public BuildingStrcutureVh(View itemView, int viewType) : base(itemView)
            {
                structureNameText = itemView.FindViewById<TextView>(Resource.Id.structureNameText);
                structureLevelText = itemView.FindViewById<TextView>(Resource.Id.structureLevelText);
            }
        }
    }
}
