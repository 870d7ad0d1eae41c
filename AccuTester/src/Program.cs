/*
 * Runs a long battery test on four channels. After a button press it mounts the SD card and checks
 * which channels show a voltage. It then runs DURATION cycles with all channels opened (printed as
 * load=1), averaging readings per channel, and every UNLOAD_CHECK_INTERVAL cycles closes them to
 * take unloaded readings. Finally it writes CSV files for each active channel and waits for
 * another press to repeat. AccuTest keeps one status byte whose low four bits open or close each
 * channel and whose bits 5–6 route one channel to analog input 2; every change resends the whole
 * byte over I2C.
 */
using System;
using System.Threading;

using Microsoft.SPOT;
using Microsoft.SPOT.Hardware;

using GHIElectronics.NETMF.Hardware;
using GHIElectronics.NETMF.FEZ;

public class Program
{
    /// <summary>
    /// File-name stems for the four channels, rebuilt from the current time at the start of each
    /// test.
    /// </summary>
    static string[] identifiers = new string[4];

    /// <summary>
    /// One row of DURATION averaged loaded readings per channel, overwritten by every test.
    /// </summary>
    static int[][] loadedResults = new int[4][];

    /// <summary>
    /// Rows hold 32 because checks fall on cycles 0, 15, ..., 465: 480 / 15 gives exactly 32
    /// checks, filling indices 0 to 31, so this size must follow any change to DURATION or
    /// UNLOAD_CHECK_INTERVAL.
    /// </summary>
    static int[][] unLoadedResults = new int[4][];

    /// <summary>
    /// Each cycle takes roughly 60 s of sleeps (50 s loaded sampling plus 10 s check or pause), so
    /// 480 cycles run about eight hours.
    /// </summary>
    const int DURATION = 480 ;    //number of measurement cycles of the test
    const int UNLOAD_CHECK_INTERVAL = 15; //number of cycles between 2 checks for unloaded battery voltage

    const int WAIT_500ms = 500;

    const Cpu.Pin BUTTON_PIN = (Cpu.Pin)FEZ_Pin.Digital.Di0;
    const Cpu.Pin SPEAKER_PIN = (Cpu.Pin)FEZ_Pin.Digital.LED;

    /// <summary>
    /// Pads to at least two characters with a leading zero, so 7 becomes "07" while 12 stays "12";
    /// used for the date parts of file names.
    /// </summary>
    public static string TD(Int32 numberToCheck)
    {
        string result = "" + numberToCheck;
        if (result.Length <=1) result = "0" + result;
        return (result);
    }

    /// <summary>
    /// Endless diagnostic loop with all channels closed: each pass prints the four readings plus
    /// the running min and max over every channel since the loop began.
    /// </summary>
    public static void testSub() {
        AccuTest tester = new AccuTest();
        AnalogIn voltsense = new AnalogIn(AnalogIn.Pin.Ain2);
        voltsense.SetLinearScale(0, 3300);
        tester.closeAllChannels();
        int min = 3300;
        int max = 0;
        while (true)
        {
            string concats="";
            for (int i = 0; i < 4; i++ )
            {
                tester.selectMonitoredChannel(i);
                Thread.Sleep(100);
                // The first read after switching channels is discarded; only the second is kept.
                voltsense.Read();
                int value = voltsense.Read();
                if (value < min) min = value;
                if (value > max) max = value;

                if (concats == "") concats = "" + value; else concats = concats + "," + value;
            }
            Debug.Print(concats+" max="+max+" min="+min);
            Thread.Sleep(100);
        }
    }

    public static void Main()
    {
        // PWM.Set takes frequency and duty, so disk1led shows state by blink rate: 4 while
        // waiting, 1 after mounting, then 1 to 8 as the test progresses.
        PWM disk1led = new PWM(PWM.Pin.PWM5);
        PWM abled = new PWM(PWM.Pin.PWM3);
        // Pull-down means the button reads false when released.
        InputPort butt = new InputPort(BUTTON_PIN, false, Port.ResistorMode.PullDown);
        OutputPort buzz = new OutputPort(SPEAKER_PIN, false);

        SD storage;
        try
        {
            // If the card object cannot be created, abled is driven at 1000 and the program spins
            // forever; only a reset recovers.
            storage = new SD();
        }
        catch (System.Exception)
        {
            Debug.Print("serious error! Program has to be reset....");
            abled.Set(1000, 50);
            while (true) ;
        }
        

        // Sets the local clock from the RTC so DateTime.Now gives real timestamps for the file
        // names.
        Utility.SetLocalTime(RealTimeClock.GetTime());

        AccuTest tester = new AccuTest();

        loadedResults[0] = new int[DURATION] ;
        loadedResults[1] = new int[DURATION] ;
        loadedResults[2] = new int[DURATION] ;
        loadedResults[3] = new int[DURATION] ;

        unLoadedResults[0] = new int[32];
        unLoadedResults[1] = new int[32];
        unLoadedResults[2] = new int[32];
        unLoadedResults[3] = new int[32];

        // Readings are scaled linearly to 0..3300, and the 400 threshold below uses this scale.
        AnalogIn batVoltSense = new AnalogIn(AnalogIn.Pin.Ain2);
        batVoltSense.SetLinearScale(0, 3300);
        
        
        
        Debug.Print("Starting Battery Voltage Tester");
        Debug.Print("Copyright (c) 2011   Jan Peeters");
        Debug.Print("");

        abled.Set(0,50);         //stop the blinkenlights

        // the main loop
        while (true)
        {
            Debug.Print("Press the button to initiate a test...");
            disk1led.Set(4, 50);         //light the led on cursor 1

            // Each attempt waits for a release and then a press, so a held button cannot start a
            // test. After a failed mount the catch waits for a press, and the loop then needs a
            // release and another press before retrying.
            bool runSDcard = true;
            while (runSDcard) 
            {

                while (butt.Read() == true);
                while (butt.Read() == false);

                    


                try
                {
                    storage.mountCard();
                    runSDcard = false;
                    Debug.Print("SD card mounting successfully");
                }             
                catch (System.Exception ex)
                {
                    runSDcard = true;
                    Debug.Print("SD card mounting failed: "+ex.Message);
                    abled.Set(2000, 50);
                    Thread.Sleep(1000);
                    abled.Set(0, 50);
                    while (butt.Read() == false) ;
                }
                
            }
         
             disk1led.Set(1, 50);
            // Example: 14:05 on 7 March 2011 gives "2011.03.07 14.05 #", so channel 1 becomes
            // "2011.03.07 14.05 #1".
            string filenamePrefix = DateTime.Now.Year + "." + TD(DateTime.Now.Month) + "." + TD(DateTime.Now.Day) + " " + TD(DateTime.Now.Hour) + "." + TD(DateTime.Now.Minute) + " #";
            identifiers[0] = filenamePrefix + "1";
            identifiers[1] = filenamePrefix + "2";
            identifiers[2] = filenamePrefix + "3";
            identifiers[3] = filenamePrefix + "4";
            Debug.Print(identifiers[0]);
            Debug.Print(identifiers[1]);
            Debug.Print(identifiers[2]);
            Debug.Print(identifiers[3]);

            Debug.Print("Phase 1: determing active channels");

            // With all channels closed, each one is routed in turn and, after 250 ms to settle, a
            // reading above 400 marks it connected. This only decides which files are written; all
            // four channels are still opened and sampled.
            tester.closeAllChannels();
            bool[] connected = new bool[4];
            for (int i = 0; i < 4; i++)
            {
                tester.selectMonitoredChannel(i);
                Thread.Sleep(250);
                int value = batVoltSense.Read();
                if (value > 400)
                {
                    Debug.Print((i + 1) + ": ACTIVE");
                    connected[i] = true;
                }
                else
                {
                    Debug.Print((i + 1) + ": INACTIVE");
                    connected[i] = false;
                }

            }



            // Taken after phase 1, so the printed times cover phase 2 only.
            long startTicks = DateTime.Now.Ticks;

            Debug.Print("Phase 2: testing battery loads");
            tester.openAllChannels();
                bool unloadedCheckDone = false;
                int unLoadedNumber = 0;
                int[] totals = new int[4];

                for (int cycle = 0; cycle < DURATION; cycle++)
                {
                    // j runs from 0 to 7; for example, cycle 240 gives 8 * 240 / 480 = 4, a blink
                    // rate of 5.
                    int j = ((8 * cycle) / DURATION);
                    disk1led.Set(1 + j, 50);             //set the procent leds

                    for (int i = 0; i < 4; i++) totals[i] = 0;

                    // 25 rounds × 4 channels × 500 ms gives the 50 s per cycle; the average uses
                    // integer division, which truncates.
                    for (int j2 = 0; j2 < 25; j2++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            tester.selectMonitoredChannel(i);
                            Thread.Sleep(WAIT_500ms);
                            int value = batVoltSense.Read();
                            totals[i] = totals[i] + value;
                        }
                    }

                    // Ticks are 100 ns units, so dividing by TicksPerSecond gives seconds.
                    Debug.Print("tussentijd (norm 50 sec): " + ((DateTime.Now.Ticks - startTicks) / TimeSpan.TicksPerSecond));


                    String valueBats = "";
                    for (int i = 0; i < 4; i++)
                    {
                        loadedResults[i][cycle] = (totals[i] / 25);
                        if (valueBats == "") valueBats = "" + loadedResults[i][cycle]; else valueBats = valueBats + "," + loadedResults[i][cycle];
                    }
                    Debug.Print("U (load=1): " + valueBats);

                    // Runs on cycles 0, 15, ..., 465: closes all channels, settles 2.5 s per
                    // channel (10 s in all), stores readings in slot unLoadedNumber, then reopens
                    // the channels.
                    if ((cycle % UNLOAD_CHECK_INTERVAL) == 0)
                    {
                        tester.closeAllChannels();
                        String unLoadvalueBats = "";
                        unloadedCheckDone = true;

                        for (int i = 0; i < 4; i++)
                        {
                            tester.selectMonitoredChannel(i);
                            Thread.Sleep(2500);
                            int value = batVoltSense.Read();
                            if (unLoadvalueBats == "") unLoadvalueBats = "" + value; else unLoadvalueBats = unLoadvalueBats + "," + value;
                            unLoadedResults[i][unLoadedNumber] = value;
                        }
                        Debug.Print("**************** UNLOADED DATA ****************");
                        Debug.Print("U (load=0): " + unLoadvalueBats);
                        unLoadedNumber++;


                        tester.openAllChannels();
                        Debug.Print("tussentijd ext (norm 10 sec): " + ((DateTime.Now.Ticks - startTicks) / TimeSpan.TicksPerSecond));
                    }

                    // Cycles without a check sleep 10 s instead, keeping every cycle near 60 s and
                    // the loaded samples evenly spaced; the flag is cleared for the next cycle.
                    if (unloadedCheckDone == true)
                    {
                        unloadedCheckDone = false;
                    }
                    else
                    {
                        Thread.Sleep(10000);
                        Debug.Print("tussentijd geen ext (norm 10 sec): " + ((DateTime.Now.Ticks - startTicks) / TimeSpan.TicksPerSecond));
                    }
                }
            

            disk1led.Set(1, 100);             //set the procent leds

            long totalTime = (DateTime.Now.Ticks - startTicks) / TimeSpan.TicksPerSecond;

            Debug.Print("duration of the operation is: " + totalTime + " seconds");
            Debug.Print("Phase 3: Testing completed. Writing data to the SD cards...");
            
            //store the results..
            for (int i = 0; i < 4; i++) {
                // Each connected channel gets "<identifier> - loaded.csv" with 480 "index;value"
                // lines and "<identifier> - unLoaded.csv" with 32.
                if (connected[i])
                {
                    storage.openFile(identifiers[i] + " - loaded.csv");
                    Debug.Print("@ SD:\\" + identifiers[i] + " - loaded.csv");
                    for (int j = 0; j < DURATION; j++)
                    {
                        storage.writeFile(j + ";" + loadedResults[i][j] + "\n");
                    }
                    storage.closeFile();

                
                //unloaded chart:

                    storage.openFile(identifiers[i] + " - unLoaded.csv");
                    Debug.Print("@ SD:\\" + identifiers[i] + " - unLoaded.csv");
                    for (int j = 0; j < 32; j++)
                    {
                        storage.writeFile(j + ";" + unLoadedResults[i][j] + "\n");
                    }
                    storage.closeFile();
                }
            }

         

            // Ten on/off pulses of abled at 4000, about 10 s, signal that writing is finished.
            for (int i = 0; i < 10; i++) {
                abled.Set(4000, 50);
                Thread.Sleep(WAIT_500ms);
                abled.Set(0, 50);
                Thread.Sleep(WAIT_500ms);
            }


            // The card is unmounted before waiting, and the next test mounts it again.
            storage.unMountCard();
            Debug.Print("program terminated! Restarting after you press the button...");
            
            while (butt.Read() == true );
            while (butt.Read() == false);

        }
        
    }
}


class AccuTest
{
    /// <summary>
    /// The I2C configuration takes its clock rate in kHz.
    /// </summary>
    const int I2C_BUS_FREQUENCY =20;

    
    /// <summary>
    /// Bits 0–3 open channels 0–3 and bits 5–6 select the monitored channel; the byte is the only
    /// copy of the output state.
    /// </summary>
    int statusWord = 0;
    
    public void sendStatusWord()
    {
        byte[] b1 = new byte[1];
        b1[0] = (byte)statusWord;
        // Always sends the full byte to address 0x20, so each call must leave the other bits as
        // they should stay.
        i2cWrite(0x20,b1);
    }

    public void closeAllChannels()
    {
        for (int i = 0; i < 4; i++) closeAccuChannel(i);
    }

    public void openAllChannels()
    {
        for (int i = 0; i < 4; i++) openAccuChannel(i);
    }

    /// <summary>
    /// Each mask clears one channel bit and keeps the rest, including the selection bits; a channel
    /// outside 0..3 changes nothing but still sends the byte.
    /// </summary>
    public void closeAccuChannel(int channel) {
        switch (channel)
        {
            case 0: statusWord = statusWord & 0xFE;
                break;
            case 1: statusWord = statusWord & 0xFD;
                break;
            case 2: statusWord = statusWord & 0xFB;
                break;
            case 3: statusWord = statusWord & 0xF7;
                break;
        }
        sendStatusWord();
    }
        
    public void openAccuChannel(int channel)
    {
        switch (channel)
        {
            case 0: statusWord = statusWord | 0x01;
                break;
            case 1: statusWord = statusWord | 0x02;
                break;
            case 2: statusWord = statusWord | 0x04;
                break;
            case 3: statusWord = statusWord | 0x08;
                break;
        }
        sendStatusWord();
    }

    /// <summary>
    /// Clears bits 4–7 and keeps the channel bits, so loads stay as they are; channel 1 sets 0x40,
    /// channel 2 sets 0x20 and channel 3 sets both.
    /// </summary>
    public void selectMonitoredChannel(int channel)
    {
        statusWord = statusWord & 0x0F;

        switch (channel)
        {
            case 0: statusWord = statusWord | 0x00;
                break;
            case 1: statusWord = statusWord | 0x40;
                break;
            case 2: statusWord = statusWord | 0x20;
                break;
            case 3: statusWord = statusWord | 0x60;
                break;
        }
        sendStatusWord();
    }

        public static void i2cWrite(int address, byte[] value)
        {
            // A new device is created for every write and disposed afterwards, with a 1000 ms
            // timeout on the transaction.
            I2CDevice.Configuration I2CConfig = new I2CDevice.Configuration((ushort)address, I2C_BUS_FREQUENCY);
            I2CDevice device = new I2CDevice(I2CConfig);

            I2CDevice.I2CTransaction[] xAction = new I2CDevice.I2CTransaction[1];
            xAction[0] = I2CDevice.CreateWriteTransaction(value);

            device.Execute(xAction, 1000);
            device.Dispose();
        }

}
