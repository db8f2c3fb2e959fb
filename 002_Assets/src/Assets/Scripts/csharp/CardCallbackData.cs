/*
 * Pairs a game card with a list of strings, passed together as callback data.
 */
using System.Collections.Generic;

public class CardCallbackData {
	public GameCard card;
	public List<string> data;
	
	public CardCallbackData(GameCard acard, List<string> adata) {
		card = acard;
		data = adata;
	}
}
