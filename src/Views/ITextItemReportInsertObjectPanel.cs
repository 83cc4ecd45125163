/*
 * Panel contract that is updated for a person, exposes the chosen object, and raises ItemSelected.
 */
using System;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views
{
    public interface ITextItemReportInsertObjectPanel
    {
        object ItemToInsert
        {
            get;
        }

        void Update(IPerson person);

        event EventHandler ItemSelected;
    }
}
