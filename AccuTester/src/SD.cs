/*
 * Wraps the board's SD card: construction creates the storage object, mountCard and unMountCard
 * bracket file use, and openFile, writeFile and closeFile work on one stream at a time.
 */
using Microsoft.SPOT;
using GHIElectronics.NETMF.IO;
using System.IO;

class SD
{
    PersistentStorage card;
    FileStream FileHandle;
    bool isInitialized = false;

    public SD()
    {
        init();
    }
    
    public bool getIsInitialized()
    {
        return this.isInitialized;
    }

    public void init()
    {
        card = new PersistentStorage("SD");
    }

    public bool hasSDcard()
    {
       return PersistentStorage.DetectSDCard();
    }

    public bool mountCard()
    {
        card.MountFileSystem();
        // Reports whether the first listed volume is formatted.
        return Microsoft.SPOT.IO.VolumeInfo.GetVolumes()[0].IsFormatted;
    }

    public void unMountCard()
    {
        card.UnmountFileSystem();
    }

    public void openFile(string name)
    {

        string rootDirectory = Microsoft.SPOT.IO.VolumeInfo.GetVolumes()[0].RootDirectory;
        // FileMode.Create overwrites an existing file of the same name, and calling openFile again
        // before closeFile replaces the held stream.
        FileHandle = new FileStream(rootDirectory + "\\" + name, FileMode.Create);
    }

    public void writeFile(string text)
    {
        // Text is written as UTF-8 bytes.
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
        FileHandle.Write(bytes, 0, bytes.Length);
    }

    public void closeFile()
    {
        FileHandle.Close();
    }
}
