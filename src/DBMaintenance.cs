/*
 * Declares an empty internal class and a plain data class for one hotspot. The hotspot record
 * holds its room and position, a processing state and an outcome. It also holds the title,
 * description, saving and text for each of three buttons.
 */
using Newtonsoft.Json;
using Microsoft.Maui.Media;
using SkiaSharp;
using PelsaVo;


namespace PelsaVo
{
    internal class DBMaintenance
    {
              
    }

    public class hotspotData
    {
        public int roomID;
        public int roomHotSpotID;
        public int locationX;
        public int locationY;
        /// <summary>
        /// Starts at -1, while the other int fields default to 0.
        /// </summary>
        public int hotSpotProcessed = -1;
        public int questionOutcome;
        public string hotSpotMainTitle;
        public string hotSpotMainDescription;
        public string hotSpotButton0Title;
        public string hotSpotButton0Description;
        public double hotSpotButton0Saving;
        public string hotSpotButton1Title;
        public string hotSpotButton1Description;
        public double hotSpotButton1Saving;
        public string hotSpotButton2Title;
        public string hotSpotButton2Description;
        public double hotSpotButton2Saving;
        public string hotSpotButton0Text;
        public string hotSpotButton1Text;
        /// <summary>
        /// Only button 2's text starts as an empty string; the other two button texts stay null
        /// until assigned.
        /// </summary>
        public string hotSpotButton2Text = "";

    }

}
