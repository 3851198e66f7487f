/*
 * Supplies the side menu's two fixed item lists and forwards a chosen entry's id to Navigator. The
 * primary list holds three entries with a subtitle and icon, and the secondary list holds five
 * text-only entries.
 */
using LanroTec.Misc;
using LanroTec.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroTec.ViewItems;
using Xamarin.Forms;

namespace LanroTec.ViewModels
{
    class SidemenuViewModel : BaseViewModel
    {
        /// <summary>
        /// The public fields are the properties' backing stores; the constructor writes them
        /// directly, so the initial lists raise no change notification.
        /// </summary>
        public List<PrimarySidemenuItem> primarySidemenuItems;
        public List<PrimarySidemenuItem> PrimarySidemenuItems
        {
            get { return primarySidemenuItems; }
            set { SetProperty(ref primarySidemenuItems, value); }
        }

        public List<SecondarySidemenuItem> secondarySidemenuItems;
        public List<SecondarySidemenuItem> SecondarySidemenuItems
        {
            get { return secondarySidemenuItems; }
            set { SetProperty(ref secondarySidemenuItems, value); }
        }


        public SidemenuViewModel()
        {
            // Each Id is the SidemenuId that NavigateSidemenu passes on, so an entry's target is
            // set by its Id, not by its title or position.
            primarySidemenuItems = new List<PrimarySidemenuItem>
            {
                new PrimarySidemenuItem { Id = SidemenuId.AtoZ, Title = $"A-Z", SubTitle = $"Orte | Personen", IconImageSource = $"home.svg" },
                new PrimarySidemenuItem { Id = SidemenuId.Karte, Title = $"KARTEN", SubTitle = $"Standorte", IconImageSource = $"map_black.svg" },
                new PrimarySidemenuItem { Id = SidemenuId.Touren, Title = $"TOUREN", SubTitle = $"Ausflüge", IconImageSource = $"tour.svg" },
            };

            secondarySidemenuItems = new List<SecondarySidemenuItem>
            {
                new SecondarySidemenuItem { Id = SidemenuId.Info, Title = $"Info" },
                new SecondarySidemenuItem { Id = SidemenuId.Einstellungen, Title = $"Datenmanagement" },
                new SecondarySidemenuItem { Id = SidemenuId.Feedback, Title = $"Feedback" },
                new SecondarySidemenuItem { Id = SidemenuId.Impressum, Title = $"Impressum" },
                new SecondarySidemenuItem { Id = SidemenuId.Datenschutz, Title = $"Datenschutz" },
            };
        }

        /// <summary>
        /// Only forwards to Navigator; what happens for each id is decided there.
        /// </summary>
        public async Task NavigateSidemenu(SidemenuId sidemenuId)
        {
            await Navigator.NavigateSidemenu(sidemenuId);
        }
    }
}
