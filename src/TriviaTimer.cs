/*
 * Rotates trivia lines in a Text label. Awake fills a fixed list and shows a random entry. Update
 * then counts frame time while the object is active, and once more than refreshDuration seconds
 * pass it picks a different random entry and restarts the count. ShowTrivia and RefreshTrivia
 * share lastTriviaShown, so a refresh never repeats the line just shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TriviaTimer : MonoBehaviour {

	/// <summary>
	/// Filled only in Awake, so ShowTrivia and RefreshTrivia rely on Awake having run first.
	/// </summary>
	private List<string> Trivia;

	/// <summary>
	/// Index currently on screen; RefreshTrivia compares each new pick against it.
	/// </summary>
	private int lastTriviaShown;
	private int triviaToShow;

	public Text description;

	private float refreshTime;
	/// <summary>
	/// Seconds each trivia line stays up before Update swaps it.
	/// </summary>
	private float refreshDuration = 3;


	void Awake(){
		// The comments number the entries 1 to 31; their order does not matter, because every pick
		// is random.
		Trivia = new List<string> ();

		//1
		Trivia.Add ("Superman first appeared in Action Comics #1 (1938) by writer Jerry Siegel and artist Joe Shuster.");

		//2
		Trivia.Add ("Kryptonite is Superman's main weakness but he's also vulnerable to Red Sun radiation, supersonic sound and magic.");

		//3
		Trivia.Add ("Superman must fill his lungs with air before flying through outer space where he can survive for several hours.");

		//4
		Trivia.Add ("Batman's cape was originally inspired by some of Leonardo da Vinci's work.");

		//5
		Trivia.Add ("The back cover of Batman #427 included a fan poll which decided the eventual death of Jason Todd as Robin.");

		//6
		Trivia.Add ("Arkham Asylum was based on the real Danvers State Hospital, a mental asylum in Massachusetts.");

		//7
		Trivia.Add ("The University of Victoria in British Columbia, Canada offers a full credit course called the 'Science of Batman.'");

		//8
		Trivia.Add ("Ben Affleck joins only 7 other actors to portray Batman in a motion picture. Can you name them?");

		//9
		Trivia.Add ("From 1993-1996 Marvel’s stock fell from over $35 a share to $2 and had to file for Chapter 11 Bankruptcy.");

		//10
		Trivia.Add ("Spider-Man debuted in an 11-page story in 1962 in the pages of Amazing Fantasy #15 by Stan Lee.");

		//11
		Trivia.Add ("Spider-Man's web work is very effective against villains but cops must act quickly, his webbing only lasts an hour.");

		//12
		Trivia.Add ("Spider-Man's iconic 'black costume' was in fact created by a fan who was paid only $220 for his idea.");

		//13
		Trivia.Add ("Linda Carter wasn't TV's first Wonder Woman. Actor Cathy Lee Crosby first appeared in the pilot but turned it down.");

		//14
		Trivia.Add ("Amazonium, the metal from which Wonder Woman’s bracelets are made, was renamed Feminum in the 70’s tv series.");

		//15
		Trivia.Add ("Nine cast members from HBO's Game of Thrones have appeared in at least one of the eight Harry Potter films.");

		//16
		Trivia.Add ("Peter Vaughn, the actor who plays the blind Maester Aemon of The Wall, is actually blind in real life.");

		//17
		Trivia.Add ("Elijah Wood's first feature film appearance came with the role of Video Game Boy in Back to the Future II.");

		//18
		Trivia.Add ("The script for the original Back to the Future was reportedly rejected 40 times before it was finally green-lit.");

		//19
		Trivia.Add ("When writing Ghostbusters, Dan Ackroyd's first choice of protagonists were himself, John Belushi and Eddie Murphy.");

		//20
		Trivia.Add ("There was only one Ectomobile created for the original Ghostbusters movie and it died on the last day of filming.");

		//21
		Trivia.Add ("While creating the X-Men, Stan Lee originally intended for Professor X and Magneto to be brothers.");

		//22
		Trivia.Add ("The X-Men were originally going to named the Merry Mutants.");

		//23
		Trivia.Add ("Weapon X which created Wolverine, is actually meant to be read as 'Weapon 10.' Captain America is 'Weapon 1.'");

		//24
		Trivia.Add ("The Fantastic Four was created in 1961 to rival the very popular Justice League of America by DC Comics.");

		//25
		Trivia.Add ("The first episode of Robert Kirkman's 'The Walking Dead' aired on Halloween night of 2010.");

		//26
		Trivia.Add ("Michonne first appeared in the Season 2 finale of the Walking Dead, surprisingly Danai Gurira did not play her role.");

		//27
		Trivia.Add ("The word 'Ewok' is never uttered by a character in the original Star Wars trilogy.");

		//28
		Trivia.Add ("The original sound of a TIE Fighter was created by combining an elephant bellow and a car driving on wet pavement.");

		//29
		Trivia.Add ("During filming on Episode VI: Return Of The Jedi, the film went under the working title of Blue Harvest.");

		//30
		Trivia.Add ("The Star Wars saga's most common phrase 'I have a bad feeling about this' has been used 7 different times.");

		//31
		Trivia.Add ("The Hulk was originally gray, but Marvel changed him to green after problems with ink in their presses.");

		// Shows a first line right away, so the label holds trivia from the first frame.
		ShowTrivia ();
	}

	public void ShowTrivia(){
		// The int overload of Random.Range excludes the upper bound, so indices run from 0 to
		// Count - 1; with 31 entries that is 0 to 30.
		triviaToShow = UnityEngine.Random.Range (0, Trivia.Count);
		lastTriviaShown = triviaToShow;
		description.text = Trivia[triviaToShow];
	}

	public void RefreshTrivia(){
		// With fewer than two entries no different line exists, so both the text and the timer are
		// left as they are.
		if (Trivia.Count > 1) {
			// The timer is reset before the pick, so the next swap comes refreshDuration seconds
			// after this one.
			refreshTime = 0;
			triviaToShow = UnityEngine.Random.Range(0, Trivia.Count);
			// A pick that repeats the shown index is retried through a recursive call; with all 31
			// entries each try has a 1 in 31 chance of repeating, so the recursion rarely goes
			// deep.
			if (triviaToShow == lastTriviaShown) {
				RefreshTrivia ();
			} else {
				lastTriviaShown = triviaToShow;
				description.text = Trivia [triviaToShow];
			}
		}
	}


	void Update(){
		// Time is counted only while the object is active in the hierarchy.
		if (gameObject.activeInHierarchy) {
			refreshTime += Time.deltaTime;
			// The test is strictly greater than: with a duration of 3, the swap happens on the
			// first frame the accumulated time exceeds 3 seconds, for example at 3.01.
			if (refreshTime > refreshDuration) {
				RefreshTrivia ();
			}
		}
	}
}
