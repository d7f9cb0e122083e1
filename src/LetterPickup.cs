/*
 * Shows one letter model out of a set of child objects: the one for the letter the manager says
 * comes next. Awake files each child under an index from 0 to 25, taken from the last character of
 * its name. OnEnable asks the manager for the current letter, or hides every model when no word is
 * active. SetLetter swaps the shown model and keeps its index in currentLetterId. The two
 * load-presentation hooks turn every model on, then back to only the current one.
 */
using UnityEngine;
using AssetLookup;


public class LetterPickup : PickupBase, ILoadPresentMessages
{
    public Transform letterModelRoot;

    private GameObject[] letters;
    private int currentLetterId = -1;

    
    public override void Awake()
    {
        base.Awake();
        // Slot i holds the model for letter 'A' + i, so slot 0 is 'A' and slot 25 is 'Z'.
        letters = new GameObject[26]; //hardcoded to allow for easier debugging. [A,B,C,D...]
        for (int i = 0; i < letterModelRoot.childCount; ++i)
        {
            GameObject letter = letterModelRoot.GetChild(i).gameObject;
            // Only the last character of the child's name counts: a child named "Letter_b" goes to
            // slot 1.
            char letterName = char.ToUpper(letter.name[letter.name.Length - 1]);
            int letterIndex = CharToLetterIndex(letterName);
            letters[letterIndex] = letter;
            letters[letterIndex].SetActive(false);
        }
    }

    public override void OnEnable()
    {       
        base.OnEnable();

        if (SingletonMonoBehaviour<LetterPickupManager>.Instance.WordActive)
        {
            SetLetter(SingletonMonoBehaviour<LetterPickupManager>.Instance.GetCurrentLetter());
        }
        else
        {
            DisableAllCharacters();
        }
    }

    public override void RunValidation()
    {
        base.RunValidation();
        if (letterModelRoot == null)
        {
            throw new ValidationException("LetterModelRoot is not set!", gameObject);
        }
        if (Application.isPlaying && letters != null)
        {
            if (letters.Length!= 26)
            {
                throw new ValidationException("Expected 26 letters", gameObject);
            }
            for (int i = 0; i < letters.Length; ++i )
            {
                if (letters[i] == null)
                {
                    // Turns the slot index back into its letter: i = 3 prints 'D'.
                    throw new ValidationException("Missing Letter: '"+((char)(i + 65))+"'", gameObject);
                }
            }
        }
    }

    public void DisableAllCharacters()
    {
        // -1 means no letter is shown; SetLetter and OnDidPresentForLoad both read this value.
        currentLetterId = -1;
        for (int i = 0; i < letters.Length; ++i)
        {
            letters[i].SetActive(false);
        }
    }

    public int CharToLetterIndex(char pChar)
    {
        // Upper-casing first makes 'c' and 'C' both give 2, since 'A' is 65.
        int id = char.ToUpper(pChar) - 65;
        return id;
    }

    public void SetLetter(char pChar)
    {
        int id = CharToLetterIndex(pChar);

        // Hides the model shown before, so at most one letter stays active.
        if (currentLetterId != -1)
        {
            letters[currentLetterId].SetActive(false);
        }
        
        letters[id].SetActive(true);    
        currentLetterId = id;
    }

    public void OnWillPresentForLoad()
    {
        for (int i = 0; i < letters.Length; ++i)
        {
            letters[i].SetActive(true);
        }
    }

    public void OnDidPresentForLoad()
    {
        for (int i = 0; i < letters.Length; ++i)
        {
            // Leaves only the current letter active, or none when currentLetterId is -1.
            letters[i].SetActive(i==currentLetterId);
        }
    }
}
