/*
 * Shows the house screen: a house picture with four tappable room areas drawn on a SkiaSharp
 * canvas, plus the shared list of energy-saving questions the rooms ask. The constructor adjusts
 * the static layout offsets for the platform and fills App.hotSpotList, but only while that list
 * is empty. Each paint rebuilds iList with the bedroom, bathroom, living room and kitchen areas,
 * always in that order. A touch inside an area sets that room's App.show flag and opens a room
 * page with the area's index. When the page reappears, the flags choose the house picture, animate
 * a tick over each visited room and show the Done button once all four are visited.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace PelsaVo;

public partial class house : ContentPage
{
	// hot spot layout of the house
	public static int houseWidth = 2338;
	/// <summary>
	/// Pixel height the layout offsets below are designed against; canvasView_PaintSurface divides
	/// it by the real display height to get the scale ratio.
	/// </summary>
	public static int houseHeight = 1080;
	/// <summary>
	/// Horizontal offsets of the left and right room columns, measured from the screen centre. They
	/// are static, so the iOS values set in the constructor stay in place for every later page.
	/// </summary>
	public static int roomXLeft = -50;
	public static int roomXRight = 275;
	/// <summary>
	/// Vertical offsets of the upstairs and ground-floor rows from the screen centre. The negative
	/// upstairs value puts the upper rooms above the centre line.
	/// </summary>
	public static int roomTopUpstairs = -150;
	public static int roomTopGround = 90;
	/// <summary>
	/// Size of each room's tap area in design pixels. All four rooms share it, and the ticks use a
	/// third of it as their offset.
	/// </summary>
	public static int roomWidth = 290;
	public static int roomHeight = 190;

	/// <summary>
	/// Tap areas from the last paint, indexed 0 bedroom, 1 bathroom, 2 living room, 3 kitchen.
	/// Handle_Touch and flagCompletedRooms both depend on this order.
	/// </summary>
	private List<interactiveButton> iList = new List<interactiveButton>();

	/// <summary>
	/// Subtracted from houseHeight before the scale ratio is computed, so a nonzero value would
	/// enlarge every room area slightly.
	/// </summary>
	private static int androidStatusBarHeight = 0;

	/// <summary>
	/// Clears the app-wide touch guard so this new page accepts taps.
	/// </summary>
	public house()
	{
		InitializeComponent();
		App.isbuttonpressed = false;

		// Scales the Done button's text to the page height. For example, a 400-unit-high page
		// gives a font size of 16. The Height > 0 check skips the early layout pass before the
		// page has a size.
		this.SizeChanged += (sender, args) =>
		{
			if (this.Height > 0)
			{
				btnDone.FontSize = this.Height / 25;
			}
		};

		// deal with android tablet offset
		if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Idiom == DeviceIdiom.Tablet)
			androidStatusBarHeight = 0;

        // different layout for iOS devices
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // iOS uses wider rooms (350) that sit lower (upstairs -100, ground 120). roomHeight
            // stays at 190.
            roomXLeft = -85;
            roomXRight = 280;
            roomTopUpstairs = -100;
            roomTopGround = 120;
			roomWidth = 350;
		}

		// Set up the hot spots on each room
		InitializeHotSpots();
	}

	/// <summary>
	/// Builds the question data for every room's hot spots and adds it to the app-wide
	/// App.hotSpotList, which the room pages read.
	/// </summary>
	private void InitializeHotSpots()
    {
		// The list is static on App, so a second house page would add duplicates without this
		// early return. The visited flags below are also reset only on this first build.
		if (App.hotSpotList.Count > 0)
			return;

		// Starts with no room visited, so OnAppearing shows the untouched house picture and no
		// ticks.
		App.showBedroom = false;
		App.showBathroom = false;
		App.showLivingroom = false;
		App.showKitchen = false;

		hotspotData roomHotspot;

		// Entries are grouped by roomID in the same order as the painted areas: 0 bedroom, 1
		// bathroom, 2 living room, 3 kitchen. Here the answer that leaves money unsaved ("No")
		// carries the saving of 7, and the answer that already saves carries 0.
		roomHotspot = new hotspotData
		{
			roomID = 0,
			roomHotSpotID = 0,
			locationX = 4,
			locationY = 3,
			hotSpotMainTitle = "Lights",
			hotSpotMainDescription = "Do you turn off lights every time you leave a room?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Well Done!",
			hotSpotButton0Description = "By turning off lights when you don't need them, you're saving £7 a year on your energy bills.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Turn them off!",
			hotSpotButton1Description = "If you remember to turn off lights when you don't need them, you will save around £7 a year on your energy bill.",
			hotSpotButton1Saving = 7,
			// button 3
			hotSpotButton2Text = "",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		// Insertion order decides the list order: all of room 0 first, then rooms 1, 2 and 3.
		App.hotSpotList.Add(roomHotspot);

		// The saving sits on button 0 here because "Yes" (draughty) is the answer with money to
		// save, 80.
		roomHotspot = new hotspotData
		{
			roomID = 0,
			roomHotSpotID = 1,
			locationX = 9,
			locationY = 4,
			hotSpotMainTitle = "Windows & Doors",
			hotSpotMainDescription = "Do you have drafty windows, floors or doors?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Block those gaps!",
			hotSpotButton0Description = "Draught-proofing windows, doors and blocking cracks in floors and skirting boards can save around £80 a year on energy bills.",
			hotSpotButton0Saving = 80,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Well Done!",
			hotSpotButton1Description = "By keeping draughts under control, you're saving up to £80 a year on your energy bills.",
			hotSpotButton1Saving = 0,
			// button 3
			hotSpotButton2Text = "",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		roomHotspot = new hotspotData
		{
			roomID = 0,
			roomHotSpotID = 2,
			locationX = 12,
			locationY = 5,
			hotSpotMainTitle = "Games Consoles & TVs",
			hotSpotMainDescription = "Do you turn off electrical equipment like TVs, consoles and chargers when not in use?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Congratulations!",
			hotSpotButton0Description = "Turning off standby is saving you around £45 a year on your energy bills.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Did you know?",
			hotSpotButton1Description = "Avoiding standby and turning appliances off when you’re not using them could save £45 a year.",
			hotSpotButton1Saving = 45,
			// button 3
			hotSpotButton2Text = "",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);


        // The bathroom has a single question. Its third answer has a button text but an empty
        // title and description.
        roomHotspot = new hotspotData
        {
            roomID = 1,
            roomHotSpotID = 0,
            locationX = 2,
            locationY = 5,
            hotSpotMainTitle = "Shower",
            hotSpotMainDescription = "Do you have a water saving shower head?",
            // button 1
            hotSpotButton0Text = "Yes",
            hotSpotButton0Title = "Excellent!",
            hotSpotButton0Description = "The average household saves £25 a year off their gas bill with a water efficient showerhead.",
            hotSpotButton0Saving = 0,
            // button 2
            hotSpotButton1Text = "No",
            hotSpotButton1Title = "Money is going down the drain!",
            hotSpotButton1Description = "The average household can save around £25 off yearly gas bills by replacing an inefficient shower head with a water efficient one.",
            hotSpotButton1Saving = 25,
            // button 3
            hotSpotButton2Text = "I don't have a shower",
            hotSpotButton2Title = "",
            hotSpotButton2Description = "",
            hotSpotButton2Saving = 0
        };
        App.hotSpotList.Add(roomHotspot);


		// The living room's questions start here. Each one adds a third answer for users who do
		// not know or lack the appliance.
		roomHotspot = new hotspotData
		{
			roomID = 2,
			roomHotSpotID = 0,
			locationX = 3,
			locationY = 5,
			hotSpotMainTitle = "TV",
			hotSpotMainDescription = "Does your TV have an energy rating of E or higher?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Brilliant!",
			hotSpotButton0Description = "By choosing an E-rated energy efficient TV instead of a G-rated one, you have saved yourself around £20 a year.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Switch on to savings",
			hotSpotButton1Description = "Next time you replace your TV, consider getting the most energy efficient one you can afford. Choosing an E-rated TV over a G-rated TV could save up to £20 a year",
			hotSpotButton1Saving = 20,
			// button 3
			hotSpotButton2Text = "I don't know.",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);


		// The saving again sits on "Yes" (30), because owning a desktop is the answer with money
		// to save.
		roomHotspot = new hotspotData
		{
			roomID = 2,
			roomHotSpotID = 1,
			locationX = 12,
			locationY = 4,
			hotSpotMainTitle = "Computer",
			hotSpotMainDescription = "       Do you have a desktop computer?       ",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "A lower energy option",
			hotSpotButton0Description = "Desktop computers use more energy than laptops. Consider a laptop next time you replace your computer and you could save up to £30 per year.",
			hotSpotButton0Saving = 30,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Great!",
			hotSpotButton1Description = "Using a laptop over a desktop computer and reducing standby saves you up to £30 a year.",
			hotSpotButton1Saving = 0,
			// button 3
			hotSpotButton2Text = "I don't have a computer",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		roomHotspot = new hotspotData
		{
			roomID = 2,
			roomHotSpotID = 2,
			locationX = 9,
			locationY = 4,
			hotSpotMainTitle = "Lights",
			hotSpotMainDescription = "Are your bulbs LEDs?",
			// button 1
			hotSpotButton0Text = "    Yes    ",
			hotSpotButton0Title = "Well Done!",
			hotSpotButton0Description = "In a typical home, if all your bulbs are LEDs, you will be saving £40 a year on your lighting bill.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "    No    ",
			hotSpotButton1Title = "Switch on to savings",
			hotSpotButton1Description = "In a typical home, replacing all your light bulbs with LEDs will cut your lighting bill by £40 a year.",
			hotSpotButton1Saving = 40,
			// button 3
			hotSpotButton2Text = "    I don't know    ",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		// roomHotSpotID values within a room need not run without gaps: the living room uses 0, 1,
		// 2 and 4.
		roomHotspot = new hotspotData
		{
			roomID = 2,
			roomHotSpotID = 4,
			locationX = 10,
			locationY = 3,
			hotSpotMainTitle = "Room Thermostat",
			hotSpotMainDescription = "Have you turned down your room thermostat?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "That's great!",
			hotSpotButton0Description = "Turning down your thermostat to a lower comfortable temperature helps to keep your heating bills down, whilst keeping your home warm.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "You could be saving £90 a year on energy bills!",
			hotSpotButton1Description = "A quick way to reduce your energy bills is by reducing your room thermostat temperature by one degree. Try it to see whether you find the temperature comfortable as you could save £90 per year.",
			hotSpotButton1Saving = 90,
			// button 3
			hotSpotButton2Text = "",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);


		// The kitchen's questions start here. For the tumble dryer, "Yes" carries the 50 saving.
		roomHotspot = new hotspotData
		{
			roomID = 3,
			roomHotSpotID = 0,
			locationX = 2,
			locationY = 6,
			hotSpotMainTitle = "Tumble Dryer",
			hotSpotMainDescription = "Do you use a tumble dryer in summer?",
			// button 1
			hotSpotButton0Text = "    Yes    ",
			hotSpotButton0Title = "Did you know?",
			hotSpotButton0Description = "If you line-dry your clothes in the summer months, you'll save yourself around £50 each year.",
			hotSpotButton0Saving = 50,
			// button 2
			hotSpotButton1Text = "    No    ",
			hotSpotButton1Title = "Great!",
			hotSpotButton1Description = "By line-drying your clothes in the summer months, you're saving around £50 each year.",
			hotSpotButton1Saving = 0,
			// button 3
			hotSpotButton2Text = "    I don't have a tumble dryer    ",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		// Both answers to this question carry a saving of 0.
		roomHotspot = new hotspotData
		{
			roomID = 3,
			roomHotSpotID = 1,
			locationX = 4,
			locationY = 5,
			hotSpotMainTitle = "Kitchen Sink",
			hotSpotMainDescription = "Do you put the plug in while washing up?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Great!",
			hotSpotButton0Description = "Running the tap while you wash up wastes water and energy, it only takes 95 seconds until a 10 litre water bowl is filled up. By using the plug or a bowl means you're not letting that money go down the drain.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Put a plug in it!",
			hotSpotButton1Description = "It only takes 95 seconds for a 10 litre washing up bowl to be filled up, so by leaving the tap running while you wash up, you are wasting water and energy.",
			hotSpotButton1Saving = 0,
			// button 3
			hotSpotButton2Text = "I don't wash up",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		// Unlike most entries, the third answer here also has a title and description.
		roomHotspot = new hotspotData
		{
			roomID = 3,
			roomHotSpotID = 2,
			locationX = 6,
			locationY = 6,
			hotSpotMainTitle = "Washing Machine",
			hotSpotMainDescription = "Do you wash at 30 degrees?",
			// button 1
			hotSpotButton0Text = "     Yes     ",
			hotSpotButton0Title = "Great Work!",
			hotSpotButton0Description = "Compared with washing at higher temperatures, each wash at 30 degrees uses around 57% less energy.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "     No     ",
			hotSpotButton1Title = "Try reducing the temperature of your wash!",
			hotSpotButton1Description = "Most washing powders are designed to work at 30 degrees. Reducing the temperature of your wash can save around £12 each year on your energy bills.",
			hotSpotButton1Saving = 12,
			// button 3
			hotSpotButton2Text = " I don't have a washing machine ",
			hotSpotButton2Title = ":)",
			hotSpotButton2Description = "No problem",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		roomHotspot = new hotspotData
		{
			roomID = 3,
			roomHotSpotID = 3,
			locationX = 7,
			locationY = 5,
			hotSpotMainTitle = "Kettle",
			hotSpotMainDescription = "Do you only boil what you need?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Well Done!",
			hotSpotButton0Description = "If you only boil the water you need, you are already saving £10 each year on your energy bill.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Did you know?",
			hotSpotButton1Description = "Only filling the kettle with the water you need could save you £10 each year.",
			hotSpotButton1Saving = 10,
			// button 3
			hotSpotButton2Text = "",
			hotSpotButton2Title = "",
			hotSpotButton2Description = "",
			hotSpotButton2Saving = 0
		};
		App.hotSpotList.Add(roomHotspot);

		roomHotspot = new hotspotData
		{
			roomID = 3,
			roomHotSpotID = 4,
			locationX = 11,
			locationY = 6,
			hotSpotMainTitle = "Dishwasher",
			hotSpotMainDescription = "Do you make sure your dishwasher is full before turning it on?",
			// button 1
			hotSpotButton0Text = "Yes",
			hotSpotButton0Title = "Well Done!",
			hotSpotButton0Description = "Reducing your dishwasher use by just one cycle per week could save you £12 per year.",
			hotSpotButton0Saving = 0,
			// button 2
			hotSpotButton1Text = "No",
			hotSpotButton1Title = "Did you know?",
			hotSpotButton1Description = "By reducing your dishwasher use by just one cycle per week could save you £12 a year.",
			hotSpotButton1Saving = 12,
			// button 3
			hotSpotButton2Text = " I don't have a dishwasher ",
			hotSpotButton2Title = ":)",
			hotSpotButton2Description = "No problem",
			hotSpotButton2Saving = 0
		};
		// After this line the list holds 13 entries: 3 for the bedroom, 1 for the bathroom, 4 for
		// the living room and 5 for the kitchen.
		App.hotSpotList.Add(roomHotspot);
	}

	/// <summary>
	/// Redraws the four tap areas on each paint and rebuilds iList from scratch, using the current
	/// display size in physical pixels.
	/// </summary>
	void canvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
	{
		float hotspotX, hotspotY, hotspotWidth, hotspotHeight;

		// houseHeight is an int and the display height a double, so the division keeps its
		// fraction. For example, 1080 over a 2160-pixel display gives 0.5, which doubles every
		// layout value: roomWidth 290 becomes 580 pixels.
		var ratio = (float)((houseHeight - androidStatusBarHeight) / DeviceDisplay.MainDisplayInfo.Height);

		SKCanvas canvas = e.Surface.Canvas;
		// Clears to transparent so the house picture behind the canvas stays visible.
		canvas.Clear(SKColors.Transparent);

		// Clearing here keeps iList at four entries after a full paint. If any room throws, the
		// count stays under four and flagCompletedRooms shows no ticks.
		iList.Clear();

		// Bedroom hot spot
		try
		{
			// Offsets are measured from the screen centre in physical pixels. roomXLeft is
			// negative, so the left-hand rooms start left of centre.
			// Layout values are divided by the ratio, so a ratio of 1.5 turns roomWidth 290
			// into about 193 pixels and roomXLeft -50 into about -33.
			hotspotX = (float)(DeviceDisplay.MainDisplayInfo.Width / 2) + roomXLeft / ratio;
			// Bedroom uses the left column and the upstairs row.
			hotspotY = (float)(DeviceDisplay.MainDisplayInfo.Height / 2) + roomTopUpstairs / ratio;
			hotspotWidth = roomWidth / ratio;
			hotspotHeight = roomHeight / ratio;

			// Each area receives the canvas so createHotspot can draw on it during this paint.
			var hotspot = new interactiveButton
			{
				hotspotCanvas = canvas,
			};
			hotspot.createHotspot(hotspotX, hotspotY, hotspotWidth, hotspotHeight);
			// Added first, so the bedroom is index 0.
			iList.Add(hotspot);
		}
		catch (Exception ex)
		{
			// Not awaited, so painting continues to the next room while the alert is shown.
			DisplayAlert("Oops!", "Error (E1-house) occurred: " + ex.Message, "OK");
		}

		// Bathroom hot spot
		try
		{
			// Bathroom uses the right column and the same upstairs row as the bedroom, and is
			// index 1.
			hotspotX = (float)(DeviceDisplay.MainDisplayInfo.Width / 2) + roomXRight / ratio;
			hotspotY = (float)(DeviceDisplay.MainDisplayInfo.Height / 2) + roomTopUpstairs / ratio;
			hotspotWidth = roomWidth / ratio;
			hotspotHeight = roomHeight / ratio;

			var hotspot = new interactiveButton
			{
				hotspotCanvas = canvas,
			};
			hotspot.createHotspot(hotspotX, hotspotY, hotspotWidth, hotspotHeight);
			iList.Add(hotspot);
		}
		catch (Exception ex)
		{
			DisplayAlert("Oops!", "Error (E2-house) occurred: " + ex.Message, "OK");
		}

		// Livingroom hot spot
		try
		{
			// Living room uses the left column and the ground row, and is index 2.
			hotspotX = (float)(DeviceDisplay.MainDisplayInfo.Width / 2) + roomXLeft / ratio;
			hotspotY = (float)(DeviceDisplay.MainDisplayInfo.Height / 2) + roomTopGround / ratio;
			hotspotWidth = roomWidth / ratio;
			hotspotHeight = roomHeight / ratio;

			var hotspot = new interactiveButton
			{
				hotspotCanvas = canvas,
			};
			hotspot.createHotspot(hotspotX, hotspotY, hotspotWidth, hotspotHeight);
			iList.Add(hotspot);
		}
		catch (Exception ex)
		{
			DisplayAlert("Oops!", "Error (E3-house) occurred: " + ex.Message, "OK");
		}

		// Kitchen hot spot
		try
		{
			// Kitchen uses the right column and the ground row, and is index 3.
			hotspotX = (float)(DeviceDisplay.MainDisplayInfo.Width / 2) + roomXRight / ratio;
			hotspotY = (float)(DeviceDisplay.MainDisplayInfo.Height / 2) + roomTopGround / ratio;
			hotspotWidth = roomWidth / ratio;
			hotspotHeight = roomHeight / ratio;

			var hotspot = new interactiveButton
			{
				hotspotCanvas = canvas,
			};
			hotspot.createHotspot(hotspotX, hotspotY, hotspotWidth, hotspotHeight);
			iList.Add(hotspot);
		}
		catch (Exception ex)
		{
			DisplayAlert("Oops!", "Error (E4-house) occurred: " + ex.Message, "OK");
		}
	}

	/// <summary>
	/// Runs on first show and again on return from a room page, so the picture and ticks reflect
	/// the flags Handle_Touch set before navigating.
	/// </summary>
	protected override void OnAppearing()
	{
		base.OnAppearing();

        // All four visited gives the finished picture, at least one gives the in-progress picture,
        // and none gives the starting picture.
        if (App.showBedroom && App.showBathroom && App.showLivingroom && App.showKitchen)         
			imgHouse.Source = "housedone.png";
		else if (App.showBedroom || App.showBathroom || App.showLivingroom || App.showKitchen)
			imgHouse.Source = "housecontinue.png";
		else
			imgHouse.Source = "phonehouse.png";

		// Not awaited, because this async void method runs its animations after OnAppearing has
		// returned.
		flagCompletedRooms();
	}

	/// <summary>
	/// The ticks are placed from iList by index, so they wait until the canvas has painted all four
	/// hot spots; a page that appears before its first paint shows them on its next appearance.
	/// </summary>
	private async void flagCompletedRooms()
    {
		// The !IsVisible test makes each tick animate only the first time its room is found
		// visited.
		if (App.showBedroom && !bedroomTick.IsVisible && iList.Count == 4)
        {
            bedroomTick.IsVisible = true;
            // The tick sits a third of the way into its room area. TranslationX and TranslationY
            // are in device-independent units, so the pixel values are divided by Density.
            // roomWidth / 3 is integer division: 290 / 3 = 96, which is 32 units at a density of
            // 3.
            bedroomTick.TranslationX = iList[0].buttonX / DeviceDisplay.MainDisplayInfo.Density + roomWidth / 3 / DeviceDisplay.MainDisplayInfo.Density;
            bedroomTick.TranslationY = iList[0].buttonY / DeviceDisplay.MainDisplayInfo.Density + roomHeight / 3 / DeviceDisplay.MainDisplayInfo.Density;
            // Hides the tick almost instantly (5 ms) so it can fade in from nothing.
            await Task.WhenAll(
                bedroomTick.FadeTo(0, 5)
            );
            // WhenAny returns when the 500 ms fade ends, so the next room's tick starts while this
            // one is still growing to scale 5 over 750 ms.
            await Task.WhenAny(
                bedroomTick.FadeTo(1, 500),
                bedroomTick.ScaleTo(5, 750)
            );
        }

        // Same sequence for the bathroom, placed from iList[1]. Ticks appear one after another
        // because each block awaits its fade.
        if (App.showBathroom && !bathroomTick.IsVisible && iList.Count == 4)
        {
            bathroomTick.IsVisible = true;
            bathroomTick.TranslationX = iList[1].buttonX / DeviceDisplay.MainDisplayInfo.Density + roomWidth / 3 / DeviceDisplay.MainDisplayInfo.Density;
            bathroomTick.TranslationY = iList[1].buttonY / DeviceDisplay.MainDisplayInfo.Density + roomHeight / 3 / DeviceDisplay.MainDisplayInfo.Density;
            await Task.WhenAll(
                bathroomTick.FadeTo(0, 5)
            );
            await Task.WhenAny(
                bathroomTick.FadeTo(1, 500),
                bathroomTick.ScaleTo(5, 750)
            );
        }

        // Living room tick, placed from iList[2].
        if (App.showLivingroom && !livingroomTick.IsVisible && iList.Count == 4)
        {
            livingroomTick.IsVisible = true;
            livingroomTick.TranslationX = iList[2].buttonX / DeviceDisplay.MainDisplayInfo.Density + roomWidth / 3 / DeviceDisplay.MainDisplayInfo.Density;
            livingroomTick.TranslationY = iList[2].buttonY / DeviceDisplay.MainDisplayInfo.Density + roomHeight / 3 / DeviceDisplay.MainDisplayInfo.Density;
            await Task.WhenAll(
                livingroomTick.FadeTo(0, 5)
            );
            await Task.WhenAny(
                livingroomTick.FadeTo(1, 500),
                livingroomTick.ScaleTo(5, 750)
            );
        }

        // Kitchen tick, placed from iList[3].
        if (App.showKitchen && !kitchenTick.IsVisible && iList.Count == 4)
        {
            kitchenTick.IsVisible = true;
            kitchenTick.TranslationX = iList[3].buttonX / DeviceDisplay.MainDisplayInfo.Density + roomWidth / 3 / DeviceDisplay.MainDisplayInfo.Density;
            kitchenTick.TranslationY = iList[3].buttonY / DeviceDisplay.MainDisplayInfo.Density + roomHeight / 3 / DeviceDisplay.MainDisplayInfo.Density;
            await Task.WhenAll(
                kitchenTick.FadeTo(0, 5)
            );
            await Task.WhenAny(
                kitchenTick.FadeTo(1, 500),
                kitchenTick.ScaleTo(5, 750)
            );
        }

        // Runs after the tick animations, so Done appears only after any new ticks have faded in.
        // It is also hidden again whenever not every room is visited.
        if (App.showBedroom && App.showBathroom && App.showLivingroom && App.showKitchen)
        {
            btnDone.IsVisible = true;
        }
        else
        {
            btnDone.IsVisible = false;
        }
    }

	/// <summary>
	/// Opens the survey summary page.
	/// </summary>
	private async void Handle_Done_Clicked(object sender, EventArgs e)
    {
        // Disabling the button stops a second tap from pushing another summary page while the
        // first push is in progress.
        btnDone.IsEnabled = false;
        await Navigation.PushAsync(new surveySummary());
        // Re-enabled once PushAsync completes, so the button works again when the user comes back.
        btnDone.IsEnabled = true;
    }

	/// <summary>
	/// Maps a touch to a room area and opens that room's page.
	/// </summary>
	private async void Handle_Touch(object sender, SKTouchEventArgs e)
	{
		// The flag is shared through App, so while one touch is being handled, further touches are
		// ignored, including touches on other pages that check it.
		if (App.isbuttonpressed == true)
			return;

		App.isbuttonpressed = true;

		// Tests the touch against every painted area. If none contains the point, no page opens
		// and the flag is cleared.
		for (int i = 0; i < iList.Count; i++)
		{
			// The touch location is cast to int before the containment test, dropping any fraction
			// of a pixel.
			if (iList[i].roomHotSpot.Contains((int)e.Location.X, (int)e.Location.Y))
            {
                // Marks the room as visited before leaving, so OnAppearing picks it up on return.
                // The index follows the order iList was filled in during painting.
                switch (i)
                {
                    case 0:
                        App.showBedroom = true;
                        break;
                    case 1:
                        App.showBathroom = true;
                        break;
                    case 2:
                        App.showLivingroom = true;
                        break;
                    case 3:
                        App.showKitchen = true;
                        break;
                }

                // The room page gets the area index and is pushed without animation. The await
                // holds the guard until the push has finished.
                await Navigation.PushAsync(new room(i), false);
			}
		}

		// Releasing the guard here lets the next touch through once navigation is done.
		App.isbuttonpressed = false;
	}

	/// <summary>
	/// Returning true cancels the default back navigation, so the hardware back button does not
	/// leave this page.
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
		return true;
	}
}
