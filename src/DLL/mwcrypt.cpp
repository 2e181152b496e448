// mwcrypt: the map files' CRC and cipher, loaded by CMWCrypt through DllImport("DLL\mwcrypt.dll").
typedef unsigned char byte;

// Standard CRC-32: reflected, polynomial 0xEDB88320, initial and final value 0xFFFFFFFF.
extern "C" int MWCRC32(byte* buffer, int size)
{
    unsigned int crc = 0xFFFFFFFFu;
    for (int i = 0; i < size; i++)
    {
        crc ^= buffer[i];
        for (int bit = 0; bit < 8; bit++)
        {
            crc = (crc & 1) ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
        }
    }
    return (int)(crc ^ 0xFFFFFFFFu);
}

// XORs the buffer with a keystream made from key, so the same call encrypts and decrypts.
extern "C" void MWCrypt(byte* buffer, int length, int key)
{
    unsigned int state = (unsigned int)key;
    for (int i = 0; i < length; i++)
    {
        state = state * 1103515245u + 12345u;
        buffer[i] ^= (byte)(state >> 16);
    }
}
