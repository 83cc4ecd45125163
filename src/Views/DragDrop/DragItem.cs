/*
 * Records which media item a drag started on and where, and tells whether the pointer has since
 * moved far enough on that same item to count as a drag.
 */
using System;
using System.Drawing;
using FTM.Data;
using FTM.Data.DB;
using FTM.Data.DF;
using FTM.Data.NextDB;
using FTM.Media.Views.Internal;

namespace FTM.Media.Views.DragDrop
{
	class DragItem
	{
		private const int MinimumDragDistance = 4;
		internal MediaItem Item;
		internal Point Location;

		internal DragItem(MediaItem item, Point location)
		{
			Item = item;
			Location = location;
		}

		/// <summary>
		/// True only for the same media ID and a move of at least 4 pixels on either axis: (10,10)
		/// to (13,14) counts, through Y.
		/// </summary>
		internal bool HasMoved(MediaItem item, Point location)
		{
			Console.WriteLine(Item.Media.ID == item.Media.ID && (Math.Abs(location.X - Location.X) >= MinimumDragDistance || Math.Abs(location.Y - Location.Y) >= MinimumDragDistance));

			return Item.Media.ID == item.Media.ID && (Math.Abs(location.X - Location.X) >= MinimumDragDistance || Math.Abs(location.Y - Location.Y) >= MinimumDragDistance);
		}
	}
}
