/// <summary>
/// Supplies news and redirect dialog texts and button labels, loads news item images by URL, and
/// handles the redirect.
/// </summary>
public interface INPController
{
	string GetNewsTitle();

	string GetNewsItems();

	string GetRedirectTitle();

	string GetRedirectContent();

	string GetCancel();

	string GetConfirm();

	void LoadNewsItemImage(string url, string callback);

	void OnRedirect();
}
