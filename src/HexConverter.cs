/*
 * On Start, cuts the converter string into two-character pieces and logs them as a list of
 * 0x-prefixed values, each piece preceded by a comma.
 */
using UnityEngine;


public class HexConverter : MonoBehaviour 
{
    
    public string converter = "HEX_KEY_PLACEHOLDER";
    
    string output = string.Empty;
    
    // Use this for initialization
    void Start () 
    {
        int count = 0;
        for (int i = 0; i < converter.Length; i++)
        {
            // Each time count reaches an even number above zero, the two characters just passed
            // are appended, and the pair after the loop adds the last two. For example, "A1B2C3"
            // logs ",0xA1,0xB2,0xC3". A string shorter than two characters fails on the final
            // indexing.
            if (count % 2 == 0 && count != 0)
            {
                output += ",0x" + converter[i - 2] + converter[i - 1];
            }

            count++;
        }

        output += ",0x" + converter[converter.Length - 2] + converter[converter.Length - 1];
        
        DebugConsole.Log("Hex Output " + output);

    }
	
    // Update is called once per frame
    void Update () 
    {
	    
	}
}
