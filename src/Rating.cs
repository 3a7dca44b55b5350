using UnityEngine;

/// <summary>
/// Counts events and opens the review popup once enough have passed and any delay has run out.
/// </summary>
public class Rating : MonoBehaviour {		
	#region Attributes
	
	private bool rated;										// User is not rated
	private int events;										// Number of events
	private int eventsUntilPrompt = 4;						// The top limit of events
	private int daysUntilPrompt = 3;						// Days 
	private string delay;									// Date of the last "remind later"
	private string version;									// The version of the
	
	public PopupRating popup;								// Respective popup
	#endregion

	#region Methods

	// Zero the variables if is necessary
	void Start() {	
		// Get the version stored
			version = PlayerPrefs.GetString("Rating_version");
		// If the version is null or empty the user does not rated            
		if (version == null || version.Equals(string.Empty)) {
			// Zero the variables
			events = 0;
			rated = false;
			delay = string.Empty;
			version = Application.version;
			// Save the variables
			save();
		} else {
			// Load the stored fields
			rated = PlayerPrefsX.GetBool("Rating_rated");
			events = PlayerPrefs.GetInt("Rating_events");
			delay = PlayerPrefs.GetString("Rating_delay");
		}             
	}		
	
	// Set rated
	public void setRated(bool rated) {
		this.rated = rated;
		// Save changes
		save();
	}
	
	// Set the number of events
	public void setEvents(int events) {
		this.events = events;
		// Save changes
		save();
	}
	
	// Add more one event and save
	public bool addEvent(Transform transform) {
		events++;
		// Save changes
		save();		
		// The check is strictly greater, so with a limit of 4 the prompt is first tried on the
		// fifth event, while show itself accepts 4.
		if (events > eventsUntilPrompt) {			
			return show(transform);
		}
		return false;
	}
	
	// Check if is able to render the popup
	public bool show(Transform transform) {
		// With no delay stored, this starts at the limit so only the rated and events checks
		// decide.
		int calcDays = daysUntilPrompt;
		// If there is a delay on
		if (delay != null && !delay.Equals(string.Empty)) {			
			// The format must match the one written in remindLater; ParseExact throws if the
			// stored text differs.
			System.DateTime delayed = System.DateTime.ParseExact(delay, "yyyyMMddHHmmssffff", System.Globalization.CultureInfo.InvariantCulture);
			// find the difference between them
			calcDays = (System.DateTime.Now - delayed).Days;
			}
		
		if (!rated && events >= eventsUntilPrompt && calcDays >= daysUntilPrompt) {
				popup.open(transform);
			return true;
			
		}
		
		return false;
	}
		
	// Rate the app, don t ask again
	public void rate() {
		this.rated = true;
		save();
		// Check the market and redirect the correct site
		if (User.isAmazon) {
			Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.galvera.blocks.shades");
		} else {
			Application.OpenURL("http://play.google.com/store/apps/details?id=com.galvera.blocks.shades");
		}
		
	}	
	
	// Turn off, ignore the rating
	public void turnOff() {
		rated = true;
		save();
	}
	
	// Ask again later
	public void remindLater() {
		// The stamp is local time to the ten-thousandth of a second and must keep the format show
		// parses.
		delay = System.DateTime.Now.ToString("yyyyMMddHHmmssffff");
		// Save changes
		save();	
	}
	
	// Save the data
	private void save() {
		PlayerPrefsX.SetBool("Rating_rated", rated);
		PlayerPrefs.SetInt("Rating_events", events);
		PlayerPrefs.SetString("Rating_delay", delay);
		PlayerPrefs.SetString("Rating_version", version);
	}	
	#endregion
}
