/*
 * Lists products for setting markup in a ListView. Row 0 is a header whose slider spans 20% below
 * the product type's minimum margin to 20% above its maximum, and the slider value is reported
 * through OnGeneralSliderChanged when the finger lifts. Each following row shows one product with
 * its photo, rating and an editable margin, and every text change is reported through
 * OnItemChanged with the product's index in items. Rows are inflated fresh on every call.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using PriteMex.Listeners;
using PriteMex.Models;
using Google.Android.Material.Slider;
using Java.Lang;
using System;
using System.Collections.Generic;
using static Google.Android.Material.Slider.Slider;

namespace PriteMex.Adapters
{
    class EmployeesRestockerFunctionMarkupItemsAdapter : BaseAdapter<Produto>
    {
        public Action<float> OnGeneralSliderChanged;
        public Action<int , string> OnItemChanged;
        Context context;
        TipoProduto tipoProdutos;
        List<Produto> items;
        public EmployeesRestockerFunctionMarkupItemsAdapter(Context context, TipoProduto tipoProdutos, List<Produto> items)
        {
            this.context = context;
            this.tipoProdutos = tipoProdutos;
            this.items = items;
        }

        public override Produto this[int position] => items[position];

        /// <summary>
        /// One extra row for the slider header, so row p for p ≥ 1 shows items[p-1].
        /// </summary>
        public override int Count => items.Count + 1;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = LayoutInflater.FromContext(context);

            View view;

            if (position == 0)
                {
                view = inflater.Inflate(Resource.Layout.item_headerwithslider, parent, false);

                EmployeesRestockerFunctionMarkupHeaderVh vh = new EmployeesRestockerFunctionMarkupHeaderVh(view);

                // Fills the {min} and {max} placeholders of the layout text; with margem_min 10
                // this inserts "10.00%", using the current culture's number format.
                vh.markupRangeText.Text = vh.markupRangeText.Text.Replace("{min}", tipoProdutos.margem_min.ToString("N2") + "%");
                vh.markupRangeText.Text = vh.markupRangeText.Text.Replace("{max}", tipoProdutos.margem_max.ToString("N2") + "%");

                // Example: margem_min 10 and margem_max 30 give a range from 8 to 36 with a 0.05
                // step, and the Material Slider expects the range and the value to line up with
                // that step.
                vh.markupSlider.ValueFrom = (float)(tipoProdutos.margem_min - tipoProdutos.margem_min * 0.20);
                vh.markupSlider.ValueTo = (float)(tipoProdutos.margem_max + tipoProdutos.margem_max * 0.20);
                vh.markupSlider.StepSize = 0.05f;
                // The slider starts at the lower bound every time the header is built, not at a
                // previously chosen value.
                vh.markupSlider.Value = (float)(tipoProdutos.margem_min - tipoProdutos.margem_min * 0.20);

                vh.markupSlider.SetLabelFormatter(new PercentFormatter());

                vh.markupSlider.Touch += delegate(object s, View.TouchEventArgs e)
                {
                    // Only the finger lift is reported, so dragging does not report every
                    // intermediate value.
                    if (e.Event.Action == MotionEventActions.Up)
                    {
                        this.OnGeneralSliderChanged(vh.markupSlider.Value);
                    }

                    // Leaving the event unhandled lets the slider process the touch and move its
                    // thumb.
                    e.Handled = false;
                };
            }
            else
            {
                var item = items[position - 1];

                if (convertView == null)
                    view = new View(context);
                else
                    view = convertView;

                // Replaces whatever was chosen above, so each product row is a new inflation.
                view = inflater.Inflate(Resource.Layout.item_markupitems, parent, false);

                EmployeesRestockerFunctionMarkupItemsVh vh = new EmployeesRestockerFunctionMarkupItemsVh(view);

                vh.productNameText.Text = item.dproduto;
                vh.ratingText.Text = item.qualidade.ToString("N1");

                if (item.nome_foto != null)
                {
                    Glide.With(context)
                        .Load("https://media-uploads.example/products/" + item.nome_foto)
                        .Into(vh.productImage);

                    vh.productImage.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Gone rather than Invisible, so a product without a photo takes no image
                    // space.
                    vh.productImage.Visibility = ViewStates.Gone;
                }

                MaskCurrencyReverse tmpCurrency = new MaskCurrencyReverse(vh.markupEdt, "");

                // The text is set before the currency watcher and the change handler are attached,
                // so this initial value triggers neither of them.
                vh.markupEdt.Text = item.margem_produto.ToString("N2");
                vh.markupEdt.RemoveTextChangedListener(tmpCurrency);
                vh.markupEdt.AddTextChangedListener(tmpCurrency);

                vh.markupEdt.TextChanged += delegate(object s, Android.Text.TextChangedEventArgs e)
                {
                    // Reports the product's index in items (the row position minus the header) and
                    // the raw field text.
                    this.OnItemChanged(position - 1, e.Text.ToString());
                };

                vh.markupEdt.FocusChange += delegate (object s, View.FocusChangeEventArgs e)
                {
                    if (e.HasFocus)
                    {
                        // Places the caret at the end of the text when the field gains focus.
                        vh.markupEdt.SetSelection(vh.markupEdt.Text.Length);
                    }
                };
            }

            return view;
        }
    }

    /// <summary>
    /// Plain holder for the header views, created anew on each GetView rather than recycled.
    /// </summary>
    class EmployeesRestockerFunctionMarkupHeaderVh
    {
        public TextView markupRangeText;
        public Slider markupSlider;
        public EmployeesRestockerFunctionMarkupHeaderVh(View itemView)
        {
            markupRangeText = itemView.FindViewById<TextView>(Resource.Id.markupRangeText);
            markupSlider = itemView.FindViewById<Slider>(Resource.Id.markupSlider);
        }
    }

    class EmployeesRestockerFunctionMarkupItemsVh
    {
        public LinearLayout rowRoot;
        public ImageView productImage;
        public TextView productNameText;
        public TextView ratingText;
        public EditText markupEdt;

        public EmployeesRestockerFunctionMarkupItemsVh(View itemView)
        {
            rowRoot = itemView.FindViewById<LinearLayout>(Resource.Id.rootLayout);
            productImage = itemView.FindViewById<ImageView>(Resource.Id.productImage);
            productNameText = itemView.FindViewById<TextView>(Resource.Id.productNameText);
            ratingText = itemView.FindViewById<TextView>(Resource.Id.ratingText);
            markupEdt = itemView.FindViewById<EditText>(Resource.Id.markupEdt);
        }
    }

    /// <summary>
    /// Slider label formatter; it derives from Java.Lang.Object so it can be passed to the
    /// Java-side slider. Example: 12.5 is shown as "12.50%".
    /// </summary>
    class PercentFormatter : Java.Lang.Object, Google.Android.Material.Slider.ILabelFormatter
    {
        public string GetFormattedValue(float value)
        {
            return value.ToString("N2") + "%";
        }
    }
}
