/*
 * Adorner hosting one UIElement over an adorned element, added as both logical and visual child so
 * it takes part in layout and rendering.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Velrevio.Nui
{
	internal class ElementAdorner : Adorner
	{
		private readonly UIElement adorningElement;

		internal ElementAdorner(UIElement adornedElement, UIElement adorningElement)
			: base(adornedElement)
		{
			this.adorningElement = adorningElement;
			
			AddLogicalChild(adorningElement);
			AddVisualChild(adorningElement);
		}

		protected override Size ArrangeOverride(Size finalSize) {
			adorningElement.Arrange(new Rect(finalSize));
			
			return adorningElement.RenderSize;
		}

		protected override Visual GetVisualChild(int index) {
			return adorningElement;
		}

		/// <summary>
		/// Measures the hosted element but reports the adorned element's size, so the adorner spans
		/// it; arrange then gives the hosted element that full size.
		/// </summary>
		protected override Size MeasureOverride(Size constraint) {
			adorningElement.Measure(constraint);
			
			return AdornedElement.RenderSize;
		}

		protected override IEnumerator LogicalChildren {
			get {
				ArrayList list = new ArrayList();
				list.Add(adorningElement);
				
				return list.GetEnumerator();
			}
		}

		protected override int VisualChildrenCount {
			get { return 1; }
		}
	}
}
