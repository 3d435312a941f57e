/*
 * Button that removes a spare-tire row from the screen and the spare tire from its tire list.
 */
using ShopInspection.CustomViews;
using ShopInspection.Globals;
using ShopInspection.Models;
using ShopInspection.Models.Units;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ShopInspection.CustomViews
{
    public class SpareTireButton : Button
    {
        public ObservableCollection<Tire> Tires;
        public Grid SpareGrid;
        public string UnitNumber;
        public SpareTireButton() : base()
        {
        }

        /// <summary>
        /// Returns false on any exception. If the grid's parent is not a StackLayout, nothing is
        /// removed. If removing the tire fails, the grid is already gone.
        /// </summary>
        public bool SelfDestruct()
        {
            try
            {
                (SpareGrid.Parent as Xamarin.Forms.StackLayout).Children.Remove(SpareGrid);
                Tires.Remove(ShopInspection.Globals.Functions.TireData.GetSpareTire(Tires));
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }
    }
}
