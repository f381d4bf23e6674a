/*
 * Matches startup entries against a built-in table of program descriptions, and flags entries that
 * hit a separate list of noisy keywords. The table rows are parsed on the first Lookup into a
 * case-insensitive dictionary that is built under a lock and then kept in a static field. Lookup
 * first tries exact key matches on the executable name, then on the value name. Failing those, it
 * picks the longest key of at least six characters found anywhere in the combined exe, value and
 * path text. IsNoisy does not use the dictionary; it scans its own keyword list for any substring
 * hit.
 */
using System;
using System.Collections.Generic;

namespace AtlasStartupWpf
{
    // ----- ฐานข้อมูลโปรแกรม: รู้ว่าแต่ละตัวทำอะไรและปิดแล้วจะกระทบอะไร -----
    //
    // ใส่คำพูดง่าย ๆ ให้โปรแกรมที่ปกติจะได้รับคำว่า "ไม่ทราบ".
    //
    // ระดับ:
    //   E อุปกรณ์หรือระบบสำคัญ — ห้ามปิด      K ปิดได้ แต่มีผลกับการใช้งาน
    //   D ปิดได้ เปิดเองเมื่อจะใช้              U ตัวช่วย / ตัวอัปเดต — ปิดได้
    //   B ของแถม — แนะนำให้ถอน                O ติดมากับเครื่อง
    //
    // รูปแบบแถว: "ชื่อไฟล์(คั่น ;)|ชื่อภาษาคน|ระดับ|หน้าที่|ผลถ้าปิด"
    public static class ProgramDb
    {
        /// <summary>
        /// Each row has five pipe-separated fields: keys, display name, level letter, what it does,
        /// and what happens if it is turned off. Keys are semicolon-separated, lowercase, and may
        /// contain spaces or dots. Keys shorter than six characters can only ever match exactly, in
        /// the first two checks of Lookup. The substring pass skips them, so a short key is reached
        /// only when the exe or value name equals it. When a key appears in more than one row, the
        /// earlier row wins because Map never overwrites an existing key.
        /// </summary>
        private static readonly string[] Raw = new string[] {
            "securityhealth;securityhealthsystray;msmpeng;windefend|Windows Defender|E|ระบบป้องกันไวรัสที่มากับ Windows|เครื่องจะไม่มีตัวป้องกันไวรัส — ห้ามปิด",
            "rtkaudservice;rtkauduservice;rtkaududservice;rthdvcpl;ravcpl64;ravbg64;realtek|Realtek เสียง|E|ตัวควบคุมชิปเสียงของเครื่อง|ลำโพงหรือไมค์อาจไม่ทำงาน",
            "syntpenh;syntplpr;synapticspointing;etdctrl;etdintelligent;elantech;apoint|ทัชแพดโน้ตบุ๊ก|E|ตัวควบคุมทัชแพด (Synaptics/ELAN/Alps)|ทัชแพดอาจใช้ไม่ได้ หรือเลื่อนสองนิ้วไม่ได้",
            "igfxtray;igfxpers;igfxhk;igfxem;igfxext|Intel Graphics|K|ปุ่มลัดจอภาพของการ์ดจอ Intel|จอยังใช้ได้ตามปกติ แค่ปุ่มลัดหายไป",
            "nvbackend;nvtmru;nvcontainer;nvidia web helper;shadowplay|NVIDIA|K|ตัวช่วยของการ์ดจอ NVIDIA|เกมและจอยังทำงานปกติ แค่ GeForce Experience ไม่เด้ง",
            "atieclxx;startccc;radeonsoftware;amdow;amdrsserv|AMD Radeon|K|ตัวช่วยการ์ดจอ AMD|จอยังทำงานตามปกติ",
            "pangps;pangpa;globalprotect|GlobalProtect VPN|E|VPN ขององค์กร (Palo Alto)|ต่อ VPN เข้าที่ทำงานไม่ได้",
            "vpnui;vpnagent;csc_vpnagent;anyconnect;cisco secure client|Cisco VPN|E|VPN ขององค์กร (Cisco)|ต่อ VPN เข้าที่ทำงานไม่ได้",
            "forticlient;fortitray|FortiClient VPN|E|VPN และความปลอดภัยขององค์กร|ต่อ VPN เข้าที่ทำงานไม่ได้",
            "sophos;kaspersky;ekrn;egui;bdagent;bitdefender;trendmicro;ufseagnt;mcshield;mfefire;nortonsecurity;avastui;avgui;avguix|โปรแกรมป้องกันไวรัส|E|แอนตี้ไวรัสที่ติดตั้งไว้ในเครื่อง|เครื่องจะไม่มีตัวป้องกัน — ห้ามปิด",
            "dptf;esrv_svc;intel dptf|Intel จัดการความร้อน|E|ควบคุมอุณหภูมิและพลังงานของ CPU|เครื่องอาจร้อนขึ้นหรือแบตหมดเร็ว",
            "wacom;wacom_tablet;tabletservice;wacomhost|ปากกา Wacom|K|ตัวควบคุมเมาส์ปากกา/แท็บเล็ตวาดรูป|ปากกาอาจใช้ไม่ได้",
            "atkosd;atkexcomsvc;hcontrol;hkcmd;quickset;hotkey|ปุ่มลัดโน้ตบุ๊ก|K|ปุ่ม Fn ปรับเสียงและแสงจอ|ปุ่ม Fn บางปุ่มอาจใช้ไม่ได้",
            "smartcard;thaiidreader;idcardreader;acs ccid;bio reader|เครื่องอ่านบัตรประชาชน|K|โปรแกรมอ่านบัตรประชาชน/Smart Card|ถ้าคุณใช้ทำธุรกรรมราชการหรือธนาคาร ให้เก็บไว้",
            "dolbydax;dolby;waves maxxaudio;nahimic;sonicstudio|ระบบเสียงพิเศษ|K|ปรับแต่งเสียงลำโพงโน้ตบุ๊ก|เสียงอาจเบาลงหรือไม่มีเอฟเฟกต์",
            "killer;rivet networks;killernetwork|Killer Network|K|จัดลำดับความสำคัญของอินเทอร์เน็ต|เน็ตยังใช้ได้ตามปกติ",
            "jre;java platform;javaw|Java Runtime|K|ตัวรันโปรแกรมที่เขียนด้วยภาษา Java|โปรแกรม Java บางตัวอาจเปิดไม่ได้",
            "onedrive|OneDrive|K|ซิงก์ไฟล์ขึ้นคลาวด์ของ Microsoft|ไฟล์จะหยุดซิงก์จนกว่าจะเปิดเอง",
            "googledrivefs;googledrivesync;backup and sync|Google Drive|K|ซิงก์ไฟล์ขึ้น Google Drive|ไฟล์จะหยุดซิงก์",
            "dropbox;dropboxupdate|Dropbox|K|ซิงก์ไฟล์ขึ้น Dropbox|ไฟล์จะหยุดซิงก์",
            "megasync|MEGA|K|ซิงก์ไฟล์ขึ้น MEGA|ไฟล์จะหยุดซิงก์",
            "syncthing|Syncthing|K|ซิงก์ไฟล์ระหว่างเครื่อง|ไฟล์จะหยุดซิงก์",
            "icloud;icloudservices;icloudphotos|iCloud|D|ซิงก์รูปและไฟล์ของ Apple|ซิงก์เมื่อคุณเปิดโปรแกรมเอง",
            "teams;msteams;ms teams;teamsmachineinstaller|Microsoft Teams|D|แชตและประชุมของ Microsoft|เปิดเองเมื่อจะใช้ ประหยัด RAM ได้เยอะ",
            "discord|Discord|D|แชตเสียงและข้อความ|เปิดเองเมื่อจะเล่นเกม",
            "line;linelauncher|LINE|D|แชต LINE บนคอมพิวเตอร์|เปิดเองเมื่อจะแชต ข้อความเก่ายังอยู่ครบ",
            "telegram|Telegram|D|แชต Telegram|เปิดเองเมื่อจะแชต",
            "slack|Slack|D|แชตที่ทำงาน|เปิดเองเมื่อจะใช้",
            "zoom;zoomstarter|Zoom|D|ประชุมออนไลน์|กดลิงก์ประชุมแล้ว Zoom เปิดเองอยู่แล้ว",
            "skype|Skype|D|แชตและโทร|เปิดเองเมื่อจะใช้",
            "whatsapp|WhatsApp|D|แชต WhatsApp|เปิดเองเมื่อจะใช้",
            "wechat|WeChat|D|แชต WeChat|เปิดเองเมื่อจะใช้",
            "viber|Viber|D|แชต Viber|เปิดเองเมื่อจะใช้",
            "webex;cisco webex|Webex|D|ประชุมออนไลน์|เปิดเองเมื่อจะประชุม",
            "skypeforbusiness;lync|Skype for Business|D|โปรแกรมประชุมรุ่นเก่า|เปิดเองเมื่อจะใช้",
            "steam;steamservice|Steam|D|ร้านและตัวเปิดเกม|เปิดเองเมื่อจะเล่นเกม",
            "epicgameslauncher;epic games|Epic Games|D|ตัวเปิดเกม Epic|เปิดเองเมื่อจะเล่น",
            "riotclient;riot games;vanguard|Riot Games|D|ตัวเปิดเกม LoL / Valorant|เปิดเองเมื่อจะเล่น",
            "battle.net;blizzard|Battle.net|D|ตัวเปิดเกมของ Blizzard|เปิดเองเมื่อจะเล่น",
            "garena|Garena|D|ตัวเปิดเกม Garena|เปิดเองเมื่อจะเล่น",
            "eadesktop;ea app;origin web helper|EA App|D|ตัวเปิดเกมของ EA|เปิดเองเมื่อจะเล่น",
            "ubisoftconnect;uplay|Ubisoft Connect|D|ตัวเปิดเกมของ Ubisoft|เปิดเองเมื่อจะเล่น",
            "roblox|Roblox|D|เกม Roblox|เปิดเองเมื่อจะเล่น",
            "gog galaxy|GOG Galaxy|D|ตัวเปิดเกม|เปิดเองเมื่อจะเล่น",
            "xbox;gamebar;xboxapp;gamingservices|Xbox Game Bar|D|แถบเกมของ Windows|กด Win+G ยังเรียกขึ้นมาได้",
            "spotify;spotifywebhelper|Spotify|D|ฟังเพลง|เปิดเองเมื่อจะฟัง",
            "chrome;google chrome|Google Chrome|D|เบราว์เซอร์|เปิดเองเมื่อจะใช้",
            "microsoftedgeautolaunch;msedgeautolaunch|Microsoft Edge (ตั้งให้เปิดเอง)|U|Edge ตั้งตัวเองให้เปิดพร้อมเครื่อง|ไม่เสียอะไร กดเปิด Edge เองได้ตามปกติ",
            "firefox|Firefox|D|เบราว์เซอร์|เปิดเองเมื่อจะใช้",
            "obs;obs studio|OBS Studio|D|โปรแกรมอัดจอและไลฟ์|เปิดเองเมื่อจะไลฟ์",
            "vlc|VLC|D|โปรแกรมดูวิดีโอ|เปิดเองเมื่อจะดู",
            "notion|Notion|D|จดบันทึกและจัดการงาน|เปิดเองเมื่อจะใช้",
            "figma|Figma|D|โปรแกรมออกแบบ|เปิดเองเมื่อจะใช้",
            "officeclicktorun;clicktorunsvc|Microsoft Office|K|บริการเปิดและอัปเดต Office|Word/Excel อาจเปิดช้าลงหรืออัปเดตไม่ได้",
            "onenotem;onenote|OneNote (โหมดรอ)|D|เปิดค้างไว้ให้จดได้เร็ว|เปิดเองเมื่อจะจด",
            "cyberlink;powerdvd;youcam|CyberLink|D|โปรแกรมดูหนังและกล้อง|เปิดเองเมื่อจะใช้",
            // ตัวช่วย / ตัวอัปเดต
            "sunjavaupdatesched;jusched;java update|ตัวเช็คอัปเดต Java|U|คอยเช็กว่ามี Java เวอร์ชันใหม่หรือยัง|Java ยังใช้งานได้ปกติ แค่ไม่เตือนอัปเดต",
            "isuspm;isusm;issch;flexera;installshield update|ตัวอัปเดต InstallShield (Flexera)|U|ตัวเช็คอัปเดตที่แถมมากับโปรแกรมเก่า|โปรแกรมยังใช้งานได้ตามปกติ",
            "adobearm;acrotray;acrobat update|ตัวอัปเดต Adobe Acrobat|U|คอยเช็กอัปเดตให้ Acrobat|เปิดไฟล์ PDF ได้เหมือนเดิม",
            "ccxprocess;creative cloud;adobe creative|Adobe Creative Cloud|D|ตัวจัดการโปรแกรมตระกูล Adobe|Photoshop และ Illustrator ยังเปิดได้ตามปกติ",
            "adobeipcbroker;coresync;adobe desktop service;adobenotification|ตัวช่วยเบื้องหลังของ Adobe|U|บริการเบื้องหลังของ Adobe|โปรแกรม Adobe ยังใช้งานได้",
            "adobe genuine;agsservice;agmservice|Adobe ตรวจลิขสิทธิ์|U|คอยตรวจว่า Adobe ถูกลิขสิทธิ์หรือไม่|โปรแกรม Adobe ยังเปิดได้",
            "googleupdate;googleupdater;gupdate|ตัวอัปเดตของ Google|U|คอยอัปเดต Chrome และ Drive|Chrome ยังอัปเดตได้ตอนเปิดโปรแกรม",
            "edgeupdate;microsoftedgeupdate|ตัวอัปเดต Edge|U|คอยอัปเดต Microsoft Edge|Edge ยังอัปเดตตัวเองได้",
            "msedge_cleanup|Edge เก็บกวาดครั้งเดียว|U|คำสั่งชั่วคราวที่ Edge ทิ้งไว้|ไม่มีผลอะไร ลบได้เลย",
            "qttask;quicktime|QuickTime|U|โปรแกรมเก่าของ Apple ที่เลิกสนับสนุนแล้ว|ไม่มีผล และแนะนำให้ถอนออกด้วย",
            "ituneshelper;applepushservice;apple mobile device|ตัวช่วย iTunes|U|คอยตรวจว่ามีการเสียบ iPhone หรือไม่|เสียบ iPhone แล้วเปิด iTunes เองก็ได้",
            "bonjour;mdnsresponder|Bonjour (Apple)|U|ค้นหาอุปกรณ์ Apple ในเครือข่าย|ส่วนใหญ่ไม่มีผลกับการใช้งาน",
            "mozilla maintenance|ตัวอัปเดต Firefox|U|คอยอัปเดต Firefox|Firefox ยังอัปเดตตัวเองได้",
            "cortana|Cortana|U|ผู้ช่วยเสียงที่ Microsoft เลิกพัฒนาแล้ว|ไม่มีผลกับการใช้งาน",
            // ของแถม
            "wondershare helper;wshelper;wondershare|Wondershare (ตัวช่วยที่แถมมา)|B|ตัวช่วยที่แถมมากับโปรแกรมของ Wondershare|ไม่เสียอะไร โปรแกรมหลักยังเปิดได้",
            "filmora;uniconverter;dr.fone;recoverit;mobiletrans|Wondershare (โปรแกรมหลัก)|D|โปรแกรมตัดต่อวิดีโอหรือกู้ไฟล์|เปิดเองเมื่อจะใช้",
            "iobit;advanced systemcare;driver booster;iobit uninstaller;smart defrag|IObit|B|โปรแกรมที่อ้างว่าเร่งเครื่อง มักแถมมาเอง|แนะนำให้ถอนออก ไม่ได้ทำให้เครื่องเร็วขึ้นจริง",
            "ccleaner monitoring;ccleaner|CCleaner (ตัวเฝ้าเครื่อง)|U|คอยเฝ้าเครื่องตลอดเวลา|ยังเปิด CCleaner เองได้เมื่อจะล้างเครื่อง",
            "driverpack;driver update;drivereasy;driverfix;snappy driver;driver genius|โปรแกรมอัปเดตไดรเวอร์|B|โปรแกรมที่อ้างว่าอัปเดตไดรเวอร์ มักแถมมาเอง|แนะนำให้ถอนออก ไดรเวอร์ผิดรุ่นทำให้เครื่องพังได้",
            "restoro;reimage;pc accelerate;systweak;advanced pc;pc optimizer|โปรแกรมที่อ้างว่าซ่อมเครื่อง|B|โปรแกรมหลอกให้จ่ายเงินซ่อมสิ่งที่ไม่ได้เสีย|แนะนำให้ถอนออกทันที",
            "webadvisor;mcafee webadvisor;mcafee security scan|McAfee (ของแถม)|B|มักแถมมากับ Adobe หรือ Java|ไม่เสียอะไร แนะนำให้ถอนออก",
            "opera browser assistant;opera autoupdate;operagxsetup|Opera (ตัวช่วย)|U|ตัวช่วยของเบราว์เซอร์ Opera|Opera ยังเปิดได้ตามปกติ",
            "yandex|Yandex|B|เบราว์เซอร์จากรัสเซีย มักแถมมาเอง|แนะนำให้ถอนถ้าไม่ได้ตั้งใจติดตั้ง",
            "baidu;baidupcfaster|Baidu|B|โปรแกรมจีน มักแถมมาเอง|แนะนำให้ถอนถ้าไม่ได้ตั้งใจติดตั้ง",
            "360 total security;360safe;360tray;qhsafe;360se|360 Total Security|B|แอนตี้ไวรัสจีน มักแถมมาเอง|แนะนำให้ถอนถ้าไม่ได้ตั้งใจติดตั้ง",
            "sogou;sogoupinyin|Sogou|B|โปรแกรมพิมพ์ภาษาจีน มักแถมมาเอง|แนะนำให้ถอนถ้าไม่ได้ใช้",
            "qqpcmgr;tencent;qqbrowser;qqprotect|Tencent / QQ|B|โปรแกรมจีน มักแถมมาเอง|แนะนำให้ถอนถ้าไม่ได้ตั้งใจติดตั้ง",
            "ask toolbar;searchprotect;conduit;delta search;mysearch|แถบค้นหาแปลกปลอม|B|เปลี่ยนหน้าค้นหาของเบราว์เซอร์โดยไม่ได้ขออนุญาต|แนะนำให้ถอนออกทันที",
            "avg tuneup;avast cleanup;norton utilities;avast secure browser|โปรแกรมอ้างว่าเร่งเครื่อง|B|มักแถมมากับแอนตี้ไวรัส|ไม่เสียอะไร",
            "utweb;utorrent;bittorrent|uTorrent / BitTorrent|D|โปรแกรมโหลดไฟล์แบบ torrent|เปิดเองเมื่อจะโหลด",
            "kmplayer;gomplayer|โปรแกรมดูหนัง (เกาหลี)|D|โปรแกรมดูวิดีโอ มักมีโฆษณาแถม|เปิดเองเมื่อจะดู",
            "easeus;minitool;tenorshare;aiseesoft;movavi;iskysoft;4kdownload|โปรแกรมแปลงไฟล์ / กู้ไฟล์|D|โปรแกรมยูทิลิตี้ทั่วไป|เปิดเองเมื่อจะใช้",
            "wps office;wpscloudsvr;wpsupdate|WPS Office|D|โปรแกรมเอกสารทางเลือก|เปิดเองเมื่อจะใช้",
            // กล้องวงจรปิด / สมาร์ทโฮม
            "yoosee|Yoosee (กล้องวงจรปิด)|B|แอปดูกล้องวงจรปิดราคาประหยัดจากจีน|ดูกล้องผ่านมือถือได้อยู่แล้ว",
            "v380;v380pro|V380 (กล้องวงจรปิด)|B|แอปดูกล้องวงจรปิดจากจีน|ดูกล้องผ่านมือถือได้อยู่แล้ว",
            "camhi;icsee;xmeye;danale;cloudedge|แอปดูกล้องวงจรปิด|B|แอปดูกล้องวงจรปิดราคาประหยัด|ดูกล้องผ่านมือถือได้อยู่แล้ว",
            "hikconnect;ivms;hikvision;ezviz|Hikvision / EZVIZ|D|ระบบกล้องวงจรปิด|เปิดเองเมื่อจะดูกล้อง",
            "smartpss;dahua|Dahua|D|ระบบกล้องวงจรปิด|เปิดเองเมื่อจะดูกล้อง",
            "tuya;smartlife|Smart Life / Tuya|D|ควบคุมอุปกรณ์สมาร์ทโฮม|เปิดเองเมื่อจะใช้",
            // ของแถมเครื่องพิมพ์
            "brstsmon;brstsind;brccmctl;brother status|Brother (ตัวแจ้งสถานะปริ้นเตอร์)|U|คอยแจ้งว่าหมึกใกล้หมด|ยังสั่งพิมพ์ได้ตามปกติ",
            "brothersoftwareupdate;brotherswupdate;brotherupdate|Brother (ตัวเช็คอัปเดต)|U|คอยเช็กอัปเดตไดรเวอร์ปริ้นเตอร์|ยังสั่งพิมพ์ได้ตามปกติ",
            "controlcenter;ccdmon|Control Center (ปริ้นเตอร์)|U|หน้าจอรวมสำหรับสแกนและพิมพ์|ยังสแกนและพิมพ์จากโปรแกรมอื่นได้",
            "ijplmui;canon quick menu;canonijp;cnq;ij scan utility|Canon (ตัวช่วยปริ้นเตอร์)|U|เมนูลัดของปริ้นเตอร์ Canon|ยังสั่งพิมพ์ได้ตามปกติ",
            "eeventmanager;epson event manager;epson customer;epson status|Epson (ตัวช่วยปริ้นเตอร์)|U|ตัวจับปุ่มสแกนบนตัวเครื่องพิมพ์|ยังพิมพ์และสแกนจากคอมได้",
            "hpstatusbl;hp printer assistant;hpwuschd;hpsysinfo;hp smart|HP (ตัวช่วยปริ้นเตอร์)|U|ตัวแจ้งสถานะและอัปเดตปริ้นเตอร์ HP|ยังสั่งพิมพ์ได้ตามปกติ",
            "paperport;pptd;indexsearch;pdfprohook;pdfprofiltsrv;nuance|Nuance PaperPort|U|โปรแกรมจัดการเอกสารและสแกนรุ่นเก่า|เปิดโปรแกรมเองได้เมื่อจะใช้",
            "readiris;abbyy;finereader|โปรแกรมสแกนอ่านตัวอักษร (OCR)|D|แปลงภาพเอกสารเป็นข้อความ|เปิดเองเมื่อจะใช้",
            "samsung printer;sec printer;easy printer manager|Samsung ปริ้นเตอร์|U|ตัวช่วยปริ้นเตอร์|ยังสั่งพิมพ์ได้ตามปกติ",
            // ของแถมติดเครื่อง
            "lenovo vantage;lenovo service bridge;lenovo nerve;lenovo now;lenovo utility;lenovo welcome|Lenovo (ติดมากับเครื่อง)|O|โปรแกรมของ Lenovo ที่ติดมากับเครื่องตั้งแต่ซื้อ|ยังใช้เครื่องได้ตามปกติ ปุ่มลัดบางปุ่มอาจหาย",
            "hp support assistant;hp jumpstart;hpnotifications;hp audio switch|HP (ติดมากับเครื่อง)|O|โปรแกรมของ HP ที่ติดมากับเครื่อง|ยังใช้เครื่องได้ตามปกติ",
            "supportassist;dell digital delivery;dell update;dellcustomerconnect;dell mobile connect|Dell (ติดมากับเครื่อง)|O|โปรแกรมของ Dell ที่ติดมากับเครื่อง|ยังใช้เครื่องได้ตามปกติ",
            "armoury crate;asus livedash;ai suite;asus giftbox;asusfanctrl;myasus|ASUS (ติดมากับเครื่อง)|O|โปรแกรมของ ASUS ที่ติดมากับเครื่อง|ไฟ RGB หรือพัดลมอาจกลับเป็นค่าเริ่มต้น",
            "acer care;acer quick access;acer collection;acer product registration|Acer (ติดมากับเครื่อง)|O|โปรแกรมของ Acer ที่ติดมากับเครื่อง|ยังใช้เครื่องได้ตามปกติ",
            "msi center;dragon center;msi truecolor;mystic light|MSI (ติดมากับเครื่อง)|O|โปรแกรมของ MSI ที่ติดมากับเครื่อง|ไฟ RGB อาจกลับเป็นค่าเริ่มต้น",
            "samsung update;samsung settings;easy settings;samsung recovery|Samsung (ติดมากับเครื่อง)|O|โปรแกรมของ Samsung ที่ติดมากับเครื่อง|ยังใช้เครื่องได้ตามปกติ",
            "huawei pc manager;pcmanager|Huawei PC Manager|O|โปรแกรมของ Huawei ที่ติดมากับเครื่อง|แชร์ไฟล์กับมือถือ Huawei อาจใช้ไม่ได้",
            "gigabyte;app center;rgb fusion|GIGABYTE (ติดมากับเครื่อง)|O|โปรแกรมของ GIGABYTE|ไฟ RGB อาจกลับเป็นค่าเริ่มต้น",
            // เมาส์และคีย์บอร์ด
            "razer synapse;razer central|Razer Synapse|D|ตั้งค่าเมาส์และคีย์บอร์ด Razer|ปุ่มมาโครที่ตั้งไว้อาจไม่ทำงาน",
            "lghub;logi options;logitech;setpoint|Logitech Options|D|ตั้งค่าเมาส์และคีย์บอร์ด Logitech|ปุ่มพิเศษบางปุ่มอาจไม่ทำงาน",
            "icue;corsair|Corsair iCUE|D|ตั้งค่าอุปกรณ์ Corsair|ไฟ RGB จะกลับเป็นค่าเริ่มต้น",
            "teamviewer|TeamViewer|K|ให้คนอื่นรีโมทเข้ามาช่วยดูแลเครื่องได้|คนที่ดูแลเครื่องจะรีโมทเข้ามาไม่ได้",
            "anydesk|AnyDesk|K|ให้คนอื่นรีโมทเข้ามาช่วยดูแลเครื่องได้|รีโมทเข้ามาไม่ได้",
            "ultraviewer|UltraViewer|K|โปรแกรมรีโมทที่นิยมใช้ในไทย|รีโมทเข้ามาไม่ได้",
            "rustdesk|RustDesk|K|โปรแกรมรีโมทเข้าเครื่อง|รีโมทเข้ามาไม่ได้",
            "trueid;true id;truevisions|TrueID|D|แอปดูทีวีและหนังของ True|เปิดเองเมื่อจะดู",
            "ais play;ais fibre|AIS|D|แอปของ AIS|เปิดเองเมื่อจะใช้",
            // โปรแกรมราชการ
            "rdprep;rd prep;etax;e-tax;withholding;rdsmartax|โปรแกรมกรมสรรพากร|K|โปรแกรมยื่นภาษีหรือหัก ณ ที่จ่าย|ถ้าคุณใช้ยื่นภาษี ให้เก็บไว้",
            // โปรแกรมบัญชี
            "express;expressaccount;formula;businessplus;peak account|โปรแกรมบัญชี|K|โปรแกรมบัญชีสำหรับสำนักงาน|ถ้าใช้ทำบัญชี ให้เก็บไว้",
            // โปรแกรมของ ATLAS เอง
            "atlasguardian;atlas guardian|ATLAS Guardian|K|ผู้ช่วยดูแลคอมพิวเตอร์ของคุณ|จะไม่มีใครคอยเตือนเมื่อเครื่องเริ่มมีปัญหา",
            "atlasmonitor;atlas monitor|ATLAS Monitor|K|เฝ้าดู CPU / RAM / อุณหภูมิเครื่อง|จะไม่มีการเฝ้าดูเครื่องแบบต่อเนื่อง",
            "autobackuppro;atlasbackup;atlas backup|ATLAS Backup|K|สำรองข้อมูลอัตโนมัติตามเวลาที่ตั้งไว้|การสำรองข้อมูลตามเวลาจะไม่ทำงาน",
            "atlasstartup;atlas startup|ATLAS Startup|K|โปรแกรมนี้เอง|โปรแกรมนี้จะไม่เปิดพร้อมเครื่อง",
        };

        /// <summary>
        /// Null until the first Map call, then holds the parsed dictionary for the rest of the
        /// process. Every key maps to a shared DbEntry instance, one per row, and callers only read
        /// it.
        /// </summary>
        private static Dictionary<string, DbEntry> _map;
        /// <summary>
        /// Guards both the null check and the build of _map, so two threads calling Lookup at the
        /// same time cannot build the dictionary twice or see it half filled.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Counts raw rows, not dictionary keys. A row with several keys counts once, and a row
        /// that Map skips for having too few fields is still counted.
        /// </summary>
        public static int Count { get { return Raw.Length; } }

        /// <summary>
        /// Lazily builds the key-to-entry dictionary from Raw on first use. Later calls return the
        /// cached instance, but they still pass through the lock.
        /// </summary>
        private static Dictionary<string, DbEntry> Map()
        {
            lock (_lock)
            {
                // Fast path after the first build. Because this check sits inside the lock, a
                // thread that waited for the builder sees the finished map here and returns it.
                if (_map != null) return _map;
                // Lookups are case-insensitive at the dictionary level as well as through the
                // lowercasing below. So a caller passing mixed case to ContainsKey still matches.
                var m = new Dictionary<string, DbEntry>(StringComparer.OrdinalIgnoreCase);
                foreach (string row in Raw)
                {
                    // Splitting on '|' gives at least five parts for a well-formed row; any parts
                    // beyond the fifth are ignored.
                    string[] p = row.Split(new char[] { '|' });
                    // Malformed rows are dropped silently rather than throwing, so one bad row
                    // cannot stop the whole table from loading.
                    if (p.Length < 5) continue;
                    // One DbEntry is created per row and shared by all of that row's keys. For
                    // example, a row with keys "abc;def ghi" yields two dictionary keys pointing
                    // at the same object.
                    var e = new DbEntry { Name = p[1], Level = p[2], What = p[3], IfOff = p[4] };
                    foreach (string key in p[0].Split(new char[] { ';' }))
                    {
                        // Trimming removes spaces around semicolons, such as in "a; b". Spaces
                        // inside a key, as in "def ghi", are kept and later matched as literal
                        // text inside a path or name.
                        string k = key.Trim().ToLowerInvariant();
                        // Empty keys from doubled or trailing semicolons are skipped. The
                        // ContainsKey check keeps the first row's entry for a duplicate key
                        // instead of letting a later row replace it.
                        if (k.Length > 0 && !m.ContainsKey(k)) m[k] = e;
                    }
                }
                // _map is only assigned after the dictionary is fully filled, so no caller ever
                // receives a partly built map.
                _map = m;
                return m;
            }
        }

        /// <summary>ค้นจากคำในชื่อรายการ</summary>
        public static DbEntry Lookup(string exeName, string valueName, string fullPath)
        {
            // Ensures the table is parsed; the first call anywhere pays the parsing cost.
            Dictionary<string, DbEntry> db = Map();
            // Null names become empty strings, which the Length checks below treat as "no exact
            // match attempted". Lowercasing here matches the lowercase keys, although the
            // dictionary comparer is also case-insensitive.
            string exe = (exeName ?? "").ToLowerInvariant();
            string val = (valueName ?? "").ToLowerInvariant();

            // The exe name is tried before the value name, so when both match different rows the
            // exe's row wins. The name must equal a key exactly; with a key "foo", an exe of "foo"
            // matches but "foo.exe" falls through to the substring pass.
            if (exe.Length > 0 && db.ContainsKey(exe)) return db[exe];
            // The value name is tried second, for entries whose executable name is unknown or
            // generic but whose registry or task name is recognisable.
            if (val.Length > 0 && db.ContainsKey(val)) return db[val];

            // หาแบบมีคำอยู่ในทั้งชื่อ — เลือก match ที่ยาวที่สุด (เฉพาะ key ยาว ≥6 ตัว
            // กัน key สั้นอย่าง "line" ไปจับคำที่อยู่ในชื่อโปรแกรมอื่น)
            string hay = (exe + " " + val + " " + (fullPath ?? "")).ToLowerInvariant();
            // best stays null if nothing qualifies, and Lookup then returns null. Callers must
            // handle a null result for unknown programs.
            DbEntry best = null; int bestLen = 0;
            // Scans every dictionary key, so this fallback costs one Contains per key on each call
            // that misses both exact checks.
            foreach (var kv in db)
            {
                // Three conditions apply: the key must be six or more characters, strictly longer
                // than the current best, and present in the text. Example: for the text "setup
                // c:\tools\examplehelper\setup.exe", the keys "helper" (6) and "examplehelper"
                // (13) both occur, and the 13-character key wins whatever the scan order. Between
                // equal-length keys, the first one met during enumeration is kept.
                if (kv.Key.Length >= 6 && kv.Key.Length > bestLen && hay.Contains(kv.Key))
                { best = kv.Value; bestLen = kv.Key.Length; }
            }
            // Returns the longest qualifying match, or null when no key of six or more characters
            // occurs in the exe, value or path text.
            return best;
        }

        /// <summary>ตัวอัปเดต ของแถม และโปรแกรมที่ชอบเปิดตัวเองพร้อมเครื่องโดยไม่จำเป็น</summary>
        private static readonly string[] NoisyKeys = new string[] {
            "sunjavaupdatesched","jusched","isuspm","isusm","issch","adobearm","acrotray","ccxprocess","adobenotification","adobe genuine","agsservice","agmservice",
            "googleupdate","googleupdater","edgeupdate","microsoftedgeautolaunch","msedgeautolaunch","opera browser assistant","qttask","ituneshelper",
            "ccleaner","iobit","advanced systemcare","driver booster","driverpack","driver update","drivereasy","restoro","reimage",
            "webadvisor","mcafee security scan","avg tuneup","avast cleanup","norton utilities","360 total security","360tray","baidu","yandex",
            "wondershare helper","wshelper","brstsmon","brstsind","brothersoftwareupdate","controlcenter","ijplmui","canon quick menu","eeventmanager","epson status",
            "hpstatusbl","hp printer assistant","hpwuschd","hp smart","paperport","lenovo vantage","lenovo now","lenovo welcome","hp jumpstart","supportassist","dell digital delivery",
            "asus giftbox","acer product registration","acer collection","samsung update","teams","spotify","steam","epicgameslauncher","garena","cortana","onenotem",
            "ask toolbar","searchprotect","yoosee","v380","camhi","icsee"
        };

        /// <summary>
        /// Reports true when any noisy keyword occurs anywhere in the exe name, value name or full
        /// path. Unlike Lookup, there is no exact-match step and no minimum key length.
        /// </summary>
        public static bool IsNoisy(string exeName, string valueName, string fullPath)
        {
            // Nulls become empty strings, so three nulls give a string of two spaces that no
            // keyword matches. The result is false, not an exception.
            string all = ((exeName ?? "") + " " + (valueName ?? "") + " " + (fullPath ?? "")).ToLowerInvariant();
            // Short keywords such as four-character ones match as plain substrings, so they can
            // also fire on a longer, unrelated word in a path that happens to contain them. Order
            // does not matter, because the first hit returns.
            foreach (string k in NoisyKeys)
                if (all.Contains(k)) return true;
            // Reached only when none of the keywords occurs in the combined text.
            return false;
        }
    }
}
